using System;

namespace libPCSC;

/// <summary>A card was inserted into (CardRemoved false) or removed from (true) a reader.</summary>
public class ReaderChangedArgs : EventArgs
{
    /// <summary>PC/SC reader name.</summary>
    public string Reader { get; }

    /// <summary>True on card removal, false on insertion.</summary>
    public bool CardRemoved { get; }

    /// <summary>Event data for one reader.</summary>
    public ReaderChangedArgs(string reader, bool cardRemoved)
    {
        Reader = reader;
        CardRemoved = cardRemoved;
    }
}
