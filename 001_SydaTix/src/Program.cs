using System;
using System.Windows.Forms;

namespace SydaTix
{
    static class Program
    {
        /// <summary>
        /// The UI thread must be STA: plug-in controls block on tasks and marshal back to it.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
