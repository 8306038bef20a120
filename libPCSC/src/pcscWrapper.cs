using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace libPCSC;

/// <summary>
/// PC/SC access through winscard.dll (libpcsclite.so.1 on Linux by libPCSC.dll.config). Handles, DWORDs and
/// LONGs are C unsigned long as in pcsc-lite on 64-bit Linux (nuint/nint). Methods throw pcscException on
/// PC/SC errors unless said otherwise. Reader events come from StartMonitoring.
/// </summary>
public class pcscWrapper
{
    #region constants
    /// <summary>SCardConnect/SCardReconnect protocol T=0.</summary>
    public const uint SCARD_PROTOCOL_T0 = 0x0001;
    /// <summary>Protocol T=1.</summary>
    public const uint SCARD_PROTOCOL_T1 = 0x0002;
    /// <summary>Share mode shared.</summary>
    public const uint SCARD_SHARE_SHARED = 2;
    /// <summary>Disposition: leave the card as it is.</summary>
    public const uint SCARD_LEAVE_CARD = 0;
    /// <summary>Disposition: reset the card.</summary>
    public const uint SCARD_RESET_CARD = 1;

    /// <summary>Reader state bit: the application does not know the state.</summary>
    public const uint SCARD_STATE_UNAWARE = 0x0000;
    /// <summary>Reader state bit: state changed.</summary>
    public const uint SCARD_STATE_CHANGED = 0x0002;
    /// <summary>Reader state bit: reader unknown.</summary>
    public const uint SCARD_STATE_UNKNOWN = 0x0004;
    /// <summary>Reader state bit: no card.</summary>
    public const uint SCARD_STATE_EMPTY = 0x0010;
    /// <summary>Reader state bit: a card is present.</summary>
    public const uint SCARD_STATE_PRESENT = 0x0020;
    /// <summary>Reader state bit: card in use (shared).</summary>
    public const uint SCARD_STATE_INUSE = 0x0100;

    /// <summary>Success.</summary>
    public const uint SCARD_S_SUCCESS = 0;
    /// <summary>Timeout.</summary>
    public const uint SCARD_E_TIMEOUT = 0x8010000A;
    /// <summary>No card in the reader.</summary>
    public const uint SCARD_E_NO_SMARTCARD = 0x8010000C;
    /// <summary>No reader available.</summary>
    public const uint SCARD_E_NO_READERS_AVAILABLE = 0x8010002E;
    /// <summary>The card was removed.</summary>
    public const uint SCARD_W_REMOVED_CARD = 0x80100069;

    /// <summary>IOCTL of SCardControl, 0x42000000 + code as in pcsc-lite.</summary>
    public static nuint SCARD_CTL_CODE(uint code) => (nuint)(0x42000000 + code);

    /// <summary>PC/SC part 10 feature list request; answer is TLVs tag(1) 04 control-code(4, big-endian).</summary>
    public static readonly nuint CM_IOCTL_GET_FEATURE_REQUEST = SCARD_CTL_CODE(3400);

    private const uint SCARD_SCOPE_USER = 0;
    private const string PnPNotification = "\\\\?PnP?\\Notification";
    private const int MAX_BUFFER_SIZE_EXTENDED = 4 + 3 + (1 << 16) + 3 + 2;
    #endregion

    #region native
    [StructLayout(LayoutKind.Sequential)]
    private struct SCARD_IO_REQUEST
    {
        public nuint dwProtocol;
        public nuint cbPciLength;
    }

    // pcsc-lite layout (not packed on Linux); Windows has rgbAtr[36].
    [StructLayout(LayoutKind.Sequential)]
    private struct SCARD_READERSTATE
    {
        public IntPtr szReader;
        public IntPtr pvUserData;
        public nuint dwCurrentState;
        public nuint dwEventState;
        public nuint cbAtr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 33)]
        public byte[] rgbAtr;
    }

    private static class Native
    {
        [DllImport("winscard.dll")]
        public static extern nint SCardEstablishContext(nuint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out nuint phContext);
        [DllImport("winscard.dll")]
        public static extern nint SCardReleaseContext(nuint hContext);
        [DllImport("winscard.dll")]
        public static extern nint SCardIsValidContext(nuint hContext);
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        public static extern nint SCardListReaders(nuint hContext, string mszGroups, byte[] mszReaders, ref nuint pcchReaders);
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        public static extern nint SCardConnect(nuint hContext, string szReader, nuint dwShareMode, nuint dwPreferredProtocols, out nuint phCard, out nuint pdwActiveProtocol);
        [DllImport("winscard.dll")]
        public static extern nint SCardReconnect(nuint hCard, nuint dwShareMode, nuint dwPreferredProtocols, nuint dwInitialization, out nuint pdwActiveProtocol);
        [DllImport("winscard.dll")]
        public static extern nint SCardDisconnect(nuint hCard, nuint dwDisposition);
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        public static extern nint SCardStatus(nuint hCard, byte[] szReaderName, ref nuint pcchReaderLen, out nuint pdwState, out nuint pdwProtocol, byte[] pbAtr, ref nuint pcbAtrLen);
        [DllImport("winscard.dll")]
        public static extern nint SCardTransmit(nuint hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, nuint cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref nuint pcbRecvLength);
        [DllImport("winscard.dll")]
        public static extern nint SCardControl(nuint hCard, nuint dwControlCode, byte[] pbSendBuffer, nuint cbSendLength, byte[] pbRecvBuffer, nuint cbRecvLength, out nuint lpBytesReturned);
        [DllImport("winscard.dll")]
        public static extern nint SCardBeginTransaction(nuint hCard);
        [DllImport("winscard.dll")]
        public static extern nint SCardEndTransaction(nuint hCard, nuint dwDisposition);
        [DllImport("winscard.dll", CharSet = CharSet.Ansi)]
        public static extern nint SCardGetStatusChange(nuint hContext, nuint dwTimeout, [In, Out] SCARD_READERSTATE[] rgReaderStates, nuint cReaders);
    }

    private static uint code(nint rv) => unchecked((uint)(long)rv);

    private static void check(string function, nint rv)
    {
        uint rc = code(rv);
        if (rc != SCARD_S_SUCCESS)
            throw new pcscException(function, rc);
    }

    private static readonly Dictionary<uint, string> errorTexts = new Dictionary<uint, string>
    {
        { 0x80100001, "Internal error" },
        { 0x80100002, "Command cancelled" },
        { 0x80100003, "Invalid handle" },
        { 0x80100004, "Invalid parameter" },
        { 0x80100006, "Not enough memory" },
        { 0x80100008, "Insufficient buffer" },
        { 0x80100009, "Unknown reader" },
        { 0x8010000A, "Command timeout" },
        { 0x8010000B, "Sharing violation" },
        { 0x8010000C, "No smart card inserted" },
        { 0x8010000F, "Card protocol mismatch" },
        { 0x80100010, "Not ready" },
        { 0x80100011, "Invalid value" },
        { 0x80100016, "Transaction failed" },
        { 0x80100017, "Reader unavailable" },
        { 0x8010001D, "Service not available" },
        { 0x8010001E, "Service was stopped" },
        { 0x8010002E, "Cannot find a smart card reader" },
        { 0x80100065, "Card is unsupported" },
        { 0x80100066, "Card is unresponsive" },
        { 0x80100067, "Card is unpowered" },
        { 0x80100068, "Card was reset" },
        { 0x80100069, "Card was removed" },
    };

    /// <summary>Readable text of a PC/SC return code.</summary>
    public static string ErrorText(uint errorCode) =>
        (errorTexts.TryGetValue(errorCode, out string text) ? text : "PC/SC error") + " (0x" + errorCode.ToString("X8") + ")";
    #endregion

    /// <summary>State of one reader as seen by GetReaderStates.</summary>
    public class ReaderStatus
    {
        /// <summary>PC/SC reader name.</summary>
        public string Reader { get; }
        /// <summary>SCARD_STATE_* bits.</summary>
        public uint State { get; }
        /// <summary>ATR of the card; empty when there is none.</summary>
        public byte[] ATR { get; }
        /// <summary>A card is in the reader.</summary>
        public bool CardPresent => (State & SCARD_STATE_PRESENT) != 0;

        internal ReaderStatus(string reader, uint state, byte[] atr)
        {
            Reader = reader;
            State = state;
            ATR = atr;
        }
    }

    /// <summary>Reader/card insertion and removal, raised while monitoring runs.</summary>
    public event EventHandler<ReaderChangedArgs> ReaderChanged;

    private readonly SynchronizationContext syncContext;
    private Thread monitorThread;
    private nuint monitorContext;

    /// <summary>Creates the wrapper; captures the current SynchronizationContext for ReaderChanged.</summary>
    public pcscWrapper()
    {
        syncContext = SynchronizationContext.Current;
    }

    #region context and readers
    /// <summary>SCardEstablishContext (user scope); returns the context.</summary>
    public virtual nuint EstablishContext()
    {
        check("SCardEstablishContext", Native.SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out nuint hContext));
        return hContext;
    }

    /// <summary>SCardReleaseContext; errors are ignored.</summary>
    public virtual void ReleaseContext(nuint hContext)
    {
        Native.SCardReleaseContext(hContext);
    }

    /// <summary>True when the context is still valid.</summary>
    public virtual bool IsValidContext(nuint hContext) => code(Native.SCardIsValidContext(hContext)) == SCARD_S_SUCCESS;

    /// <summary>Names of all readers; empty when there is none.</summary>
    public virtual string[] ListReaders(nuint hContext)
    {
        nuint len = 0;
        uint rc = code(Native.SCardListReaders(hContext, null, null, ref len));
        if (rc == SCARD_E_NO_READERS_AVAILABLE)
            return new string[0];
        check("SCardListReaders", (nint)rc);
        byte[] buffer = new byte[(int)len];
        rc = code(Native.SCardListReaders(hContext, null, buffer, ref len));
        if (rc == SCARD_E_NO_READERS_AVAILABLE)
            return new string[0];
        check("SCardListReaders", (nint)rc);
        return Encoding.UTF8.GetString(buffer, 0, (int)len).Split(new[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
    }

    /// <summary>Every reader with its card state and ATR (SCardGetStatusChange without waiting).</summary>
    public virtual ReaderStatus[] GetReaderStates(nuint hContext)
    {
        string[] readers = ListReaders(hContext);
        if (readers.Length == 0)
            return new ReaderStatus[0];
        SCARD_READERSTATE[] states = newStates(readers);
        try
        {
            check("SCardGetStatusChange", Native.SCardGetStatusChange(hContext, 0, states, (nuint)states.Length));
            return readers.Select((r, i) => new ReaderStatus(r, (uint)states[i].dwEventState & 0xFFFF, atrOf(states[i]))).ToArray();
        }
        finally
        {
            freeStates(states);
        }
    }

    private static SCARD_READERSTATE[] newStates(IList<string> readers)
    {
        var states = new SCARD_READERSTATE[readers.Count];
        for (int i = 0; i < states.Length; i++)
            states[i] = new SCARD_READERSTATE { szReader = Marshal.StringToHGlobalAnsi(readers[i]), rgbAtr = new byte[33] };
        return states;
    }

    private static void freeStates(SCARD_READERSTATE[] states)
    {
        foreach (var s in states)
            Marshal.FreeHGlobal(s.szReader);
    }

    private static byte[] atrOf(SCARD_READERSTATE s)
    {
        int n = (s.dwEventState & SCARD_STATE_PRESENT) != 0 ? Math.Min((int)s.cbAtr, s.rgbAtr.Length) : 0;
        return s.rgbAtr.Take(n).ToArray();
    }
    #endregion

    #region card
    /// <summary>SCardConnect shared with T=0 or T=1; returns hCard and the active protocol.</summary>
    public virtual nuint Connect(nuint hContext, string reader, out nuint dwProtocol)
    {
        check("SCardConnect", Native.SCardConnect(hContext, reader, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1, out nuint hCard, out dwProtocol));
        return hCard;
    }

    /// <summary>SCardReconnect shared with T=0 or T=1, leaving or resetting the card; returns the active protocol.</summary>
    public virtual nuint Reconnect(nuint hCard, bool resetCard)
    {
        check("SCardReconnect", Native.SCardReconnect(hCard, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1,
            resetCard ? SCARD_RESET_CARD : SCARD_LEAVE_CARD, out nuint dwProtocol));
        return dwProtocol;
    }

    /// <summary>SCardDisconnect, leaving or resetting the card; errors are ignored.</summary>
    public virtual void Disconnect(nuint hCard, bool resetCard)
    {
        Native.SCardDisconnect(hCard, resetCard ? SCARD_RESET_CARD : SCARD_LEAVE_CARD);
    }

    /// <summary>ATR of the connected card (SCardStatus).</summary>
    public virtual byte[] GetATR(nuint hCard)
    {
        byte[] name = new byte[512];
        nuint nameLen = (nuint)name.Length;
        byte[] atr = new byte[36];
        nuint atrLen = (nuint)atr.Length;
        check("SCardStatus", Native.SCardStatus(hCard, name, ref nameLen, out _, out _, atr, ref atrLen));
        return atr.Take((int)atrLen).ToArray();
    }

    /// <summary>SCardBeginTransaction.</summary>
    public virtual void BeginTransaction(nuint hCard)
    {
        check("SCardBeginTransaction", Native.SCardBeginTransaction(hCard));
    }

    /// <summary>SCardEndTransaction, leaving the card.</summary>
    public virtual void EndTransaction(nuint hCard)
    {
        check("SCardEndTransaction", Native.SCardEndTransaction(hCard, SCARD_LEAVE_CARD));
    }

    /// <summary>
    /// Sends an APDU and returns data || SW1 SW2. Answers 61xx are collected with GET RESPONSE, and 6Cxx
    /// repeats the command with Le = xx.
    /// </summary>
    public virtual byte[] Transmit(nuint hCard, byte[] apdu, nuint dwProtocol)
    {
        byte[] resp = transmitLe(hCard, apdu, dwProtocol);
        var data = new List<byte>();
        while (resp.Length >= 2 && resp[resp.Length - 2] == 0x61)
        {
            data.AddRange(resp.Take(resp.Length - 2));
            resp = transmitLe(hCard, new byte[] { 0x00, 0xC0, 0x00, 0x00, resp[resp.Length - 1] }, dwProtocol);
        }
        data.AddRange(resp);
        return data.ToArray();
    }

    // One command; on 6Cxx the same command again with Le = xx.
    private byte[] transmitLe(nuint hCard, byte[] apdu, nuint dwProtocol)
    {
        byte[] resp = transmitRaw(hCard, apdu, dwProtocol);
        if (resp.Length == 2 && resp[0] == 0x6C)
            resp = transmitRaw(hCard, withLe(apdu, resp[1]), dwProtocol);
        return resp;
    }

    // Short APDU with its Le set (case 1/3: appended; case 2/4: replaced).
    private static byte[] withLe(byte[] apdu, byte le)
    {
        bool hasLe = apdu.Length == 5 || (apdu.Length > 5 && apdu.Length == 5 + apdu[4] + 1);
        byte[] cmd = new byte[hasLe ? apdu.Length : apdu.Length + 1];
        Array.Copy(apdu, cmd, hasLe ? apdu.Length - 1 : apdu.Length);
        cmd[cmd.Length - 1] = le;
        return cmd;
    }

    private static byte[] transmitRaw(nuint hCard, byte[] apdu, nuint dwProtocol)
    {
        var pci = new SCARD_IO_REQUEST { dwProtocol = dwProtocol, cbPciLength = (nuint)Marshal.SizeOf(typeof(SCARD_IO_REQUEST)) };
        byte[] recv = new byte[MAX_BUFFER_SIZE_EXTENDED];
        nuint recvLen = (nuint)recv.Length;
        check("SCardTransmit", Native.SCardTransmit(hCard, ref pci, apdu, (nuint)apdu.Length, IntPtr.Zero, recv, ref recvLen));
        return recv.Take((int)recvLen).ToArray();
    }

    /// <summary>SCardControl; returns the reader's answer, or null when the call fails. inBuf may be null.</summary>
    public virtual byte[] SCardControl(nuint hCard, nuint ctlCode, byte[] inBuf, nuint inLen)
    {
        byte[] outBuf = new byte[1024];
        if (code(Native.SCardControl(hCard, ctlCode, inBuf, inLen, outBuf, (nuint)outBuf.Length, out nuint returned)) != SCARD_S_SUCCESS)
            return null;
        return outBuf.Take((int)returned).ToArray();
    }
    #endregion

    #region monitoring
    /// <summary>Starts the background thread that raises ReaderChanged; does nothing when it already runs.</summary>
    public void StartMonitoring()
    {
        if (monitorThread != null)
            return;
        monitorContext = EstablishContext();
        monitorThread = new Thread(monitorLoop) { IsBackground = true, Name = "pcscWrapper monitor" };
        monitorThread.Start();
    }

    private void monitorLoop()
    {
        // Last known event state per reader; a reader seen the first time starts as UNAWARE.
        var known = new Dictionary<string, uint>();
        uint pnpState = SCARD_STATE_UNAWARE;
        bool first = true;
        while (true)
        {
            string[] readers;
            try
            {
                readers = ListReaders(monitorContext);
            }
            catch (pcscException)
            {
                Thread.Sleep(1000);
                continue;
            }
            foreach (string gone in known.Keys.Where(r => !readers.Contains(r)).ToList())
            {
                if ((known[gone] & SCARD_STATE_PRESENT) != 0)
                    raise(gone, true);
                known.Remove(gone);
            }

            SCARD_READERSTATE[] states = newStates(readers.Concat(new[] { PnPNotification }).ToList());
            uint rc;
            try
            {
                for (int i = 0; i < readers.Length; i++)
                    states[i].dwCurrentState = known.TryGetValue(readers[i], out uint s) ? s : SCARD_STATE_UNAWARE;
                states[readers.Length].dwCurrentState = pnpState;
                rc = code(Native.SCardGetStatusChange(monitorContext, 1000, states, (nuint)states.Length));
            }
            finally
            {
                freeStates(states);
            }
            if (rc == SCARD_E_TIMEOUT)
                continue;
            if (rc != SCARD_S_SUCCESS)
            {
                Thread.Sleep(1000);
                continue;
            }
            for (int i = 0; i < readers.Length; i++)
            {
                uint now = (uint)states[i].dwEventState & ~SCARD_STATE_CHANGED;
                bool wasPresent = known.TryGetValue(readers[i], out uint before) && (before & SCARD_STATE_PRESENT) != 0;
                bool isPresent = (now & SCARD_STATE_PRESENT) != 0;
                known[readers[i]] = now;
                if (!first && wasPresent != isPresent)
                    raise(readers[i], !isPresent);
            }
            pnpState = (uint)states[readers.Length].dwEventState & ~SCARD_STATE_CHANGED;
            first = false;
        }
    }

    private void raise(string reader, bool cardRemoved)
    {
        var handler = ReaderChanged;
        if (handler == null)
            return;
        var args = new ReaderChangedArgs(reader, cardRemoved);
        if (syncContext != null)
            syncContext.Post(_ => handler(this, args), null);
        else
            handler(this, args);
    }
    #endregion

    /// <summary>Where the microSD card is reached; "" = find it.</summary>
    public class microSdConfiguration
    {
        /// <summary>Drive root of the microSD card, or "".</summary>
        public string Path { get; }

        /// <summary>path = drive root of the card, "" = find it.</summary>
        public microSdConfiguration(string path)
        {
            Path = path;
        }
    }

    /// <summary>microSD cards (generation 3) that are reached through a file on their volume.</summary>
    public class pcscWrapperuSDv3
    {
        /// <summary>The card's I/O file in the volume root.</summary>
        public const string IoFile = "_quanevio.dat";

        /// <summary>
        /// True when the volume at driveRoot answers an echo through its I/O file: a random block written to the
        /// file is read back unchanged. False on foreign or unreadable volumes; never throws.
        /// </summary>
        public static bool getEcho(string driveRoot)
        {
            try
            {
                string file = System.IO.Path.Combine(driveRoot, IoFile);
                if (!File.Exists(file))
                    return false;
                byte[] echo = new byte[16];
                new Random().NextBytes(echo);
                using var fs = new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 16, FileOptions.WriteThrough);
                fs.Write(echo, 0, echo.Length);
                fs.Flush();
                fs.Position = 0;
                byte[] answer = new byte[echo.Length];
                int read = 0, n;
                while (read < answer.Length && (n = fs.Read(answer, read, answer.Length - read)) > 0)
                    read += n;
                return read == echo.Length && HelperClass.EqualArray(echo, answer);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
