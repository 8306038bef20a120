using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using libPCSC;

namespace libInterface
{
    /// <summary>
    /// Runs the openssl program for KeyManager's import of ECC keys from PKCS#12 files.
    /// </summary>
    public static class OpenSSLManager
    {
        /// <summary>Folder of the intermediate files, with a trailing separator.</summary>
        public static string TempPath = Path.GetTempPath();

        internal static string openSSLPath = "";

        /// <summary>Path of the openssl program; "" until the user has chosen one.</summary>
        public static string OpenSSLPath
        {
            get { return openSSLPath; }
            set { openSSLPath = value; }
        }

        /// <summary>What the last startSSL run with captureStdOut wrote to its output.</summary>
        public static StringBuilder sbSTDOut = new StringBuilder();

        private static pcscLogging myLogger = new pcscLogging();

        public static void SelectOpenSSLEXE()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = false;
            dlg.Title = "OpenSSL auswählen";
            if (dlg.ShowDialog() == DialogResult.OK)
                openSSLPath = dlg.FileName;
        }

        public static bool checkSSL(string exePath)
        {
            return exePath != "" && File.Exists(exePath);
        }

        /// <summary>
        /// Runs openssl with args and waits for it; returns its exit code (0 = success).
        /// </summary>
        public static int startSSL(string args, bool captureStdOut = false)
        {
            ProcessStartInfo psi = new ProcessStartInfo(openSSLPath, args);
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.RedirectStandardOutput = captureStdOut;
            using (Process p = Process.Start(psi))
            {
                if (captureStdOut)
                    sbSTDOut = new StringBuilder(p.StandardOutput.ReadToEnd());
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        public static void Log(string msg)
        {
            myLogger.Log(msg, LogLevel.Error);
        }
    }
}
