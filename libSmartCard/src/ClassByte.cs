using System;
using libSmartCard.Utility;

namespace libSmartCard
{
    /// <summary>
    /// Despite the class name, these values are instruction bytes for SELECT and GET CHALLENGE.
    /// </summary>
    public static class ClassByte
    {
        public const Byte SELECT = 0xA4;
        public const Byte GETCHALLENGE = 0x84;
    }
}
