using System;

namespace libInterface
{
    /// <summary>
    /// Marks a plug-in class. The host loads a type only if it carries this attribute and also
    /// implements ISmartPlugIn.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class Plugin : Attribute
    {
    }
}
