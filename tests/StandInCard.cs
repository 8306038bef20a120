// Starts the stand-in for the smart card (a device, stubs/VirtualCard), used because no real card is
// available: bin/VirtualCard.exe under mono plays the card of a profile in stubs/cards/ in a vpcd reader.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Security.Tests;

public sealed class StandInCard : IDisposable
{
    public const string Reader0 = "Virtual PCD 00 00";
    public const string Reader1 = "Virtual PCD 00 01";

    private readonly Process card;

    /// <summary>The vpcd reader that holds the card.</summary>
    public string Reader { get; }

    /// <summary>The repository's root folder (the one holding Security.slnx).</summary>
    public static string Root
    {
        get
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Security.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            return root;
        }
    }

    /// <param name="profile">file name in stubs/cards/, e.g. "quanevio4-idlm.xml"</param>
    /// <param name="port">35963 for "Virtual PCD 00 00", 35964 for "Virtual PCD 00 01"</param>
    public StandInCard(string profile, int port = 35963)
    {
        Reader = port == 35964 ? Reader1 : Reader0;
        string root = Root;
        if (Run("pgrep", "-x pcscd") != 0)
        {
            Run("pcscd", "");
            Thread.Sleep(1000);
        }

        // The card prints "ATR ..." once pcscd has powered it in the reader.
        var ready = new ManualResetEventSlim();
        card = new Process
        {
            StartInfo = new ProcessStartInfo("mono", $"\"{root}/bin/VirtualCard.exe\" \"{root}/stubs/cards/{profile}\" {port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            }
        };
        card.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("ATR")) ready.Set(); };
        card.Start();
        card.BeginOutputReadLine();
        if (!ready.Wait(20000))
        {
            Dispose();
            throw new TimeoutException("stand-in card " + profile + " did not come up in " + Reader);
        }
        Thread.Sleep(300);
    }

    private static int Run(string file, string args)
    {
        using var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
        p.WaitForExit();
        return p.ExitCode;
    }

    public void Dispose()
    {
        try
        {
            if (!card.HasExited)
                card.Kill();
            card.WaitForExit(5000);
        }
        catch (InvalidOperationException)
        {
        }
        card.Dispose();
    }
}
