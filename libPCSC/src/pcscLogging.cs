/*
 * Stamps each log line with a millisecond time and its level. On Windows outside Mono, the line
 * goes through WM_COPYDATA to a top-level window titled "Logger". When no such window exists, or
 * on other platforms, it goes to Trace and Console instead. Exceptions are swallowed, so logging
 * never reaches the caller.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace libPCSC;

/// <summary>Severity of a log line.</summary>
public enum LogLevel
{
    Error,
    Warning,
    Notice,
    Information
}

/// <summary>Log sink: the "Logger" window (WM_COPYDATA) on Windows when it is open, Trace and Console otherwise.</summary>
public class pcscLogging
{
    private const int WM_COPYDATA = 0x004A;
    private const int LogChars = 4096;

    /// <summary>
    /// Sequential layout matches the native COPYDATASTRUCT; dwData stays zero here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

    /// <summary>Creates the logger; never throws.</summary>
    public pcscLogging()
    {
    }

    /// <summary>Writes one line "time [level] message"; never throws.</summary>
    public void Log(string message, LogLevel level)
    {
        string line = DateTime.Now.ToString("HH:mm:ss.fff") + " [" + level + "] " + message;
        try
        {
            // Only the window gets the trailing "\r\n"; Trace and Console get the bare line.
            if (!HelperClass.IsRunningOnMono() && Environment.OSVersion.Platform == PlatformID.Win32NT && sendToWindow(line + "\r\n"))
                return;
            Trace.WriteLine(line);
            Console.WriteLine(line);
        }
        catch (Exception)
        {
        }
    }

    // The packet frmLogger accepts: exactly 4096 UTF-16 characters, zero-filled.
    private static bool sendToWindow(string text)
    {
        IntPtr hWindow = FindWindow(null, "Logger");
        if (hWindow == IntPtr.Zero)
            return false;
        char[] buffer = new char[LogChars];
        // At most 4095 characters are copied, so the last char stays zero; a 5000-character line
        // is cut to 4095.
        text.CopyTo(0, buffer, 0, Math.Min(text.Length, LogChars - 1));
        IntPtr pAddr = Marshal.AllocHGlobal(LogChars * 2);
        try
        {
            Marshal.Copy(buffer, 0, pAddr, LogChars);
            // cbData counts bytes, so it is always 8192 (4096 UTF-16 chars × 2), whatever the text
            // length.
            var cds = new COPYDATASTRUCT { cbData = LogChars * 2, lpData = pAddr };
            // SendMessage returns only after the window has handled the message, so freeing the
            // buffer afterwards is in order.
            SendMessage(hWindow, WM_COPYDATA, IntPtr.Zero, ref cds);
        }
        finally
        {
            Marshal.FreeHGlobal(pAddr);
        }
        return true;
    }
}
