using System;

namespace libPCSC;

/// <summary>A PC/SC call failed; Message holds the function and the PC/SC error text.</summary>
public class pcscException : Exception
{
    /// <summary>The PC/SC return code.</summary>
    public uint ErrorCode { get; }

    /// <summary>Error of a PC/SC function with its return code.</summary>
    public pcscException(string function, uint errorCode) : base(function + ": " + pcscWrapper.ErrorText(errorCode))
    {
        ErrorCode = errorCode;
    }
}
