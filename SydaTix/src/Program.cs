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
            // An error a plug-in's handler lets through is shown, not the end of the program.
            Application.ThreadException += (s, e) =>
            {
                if (e.Exception is libSmartCard.SmartCardException sce) new libSmartCard.UI.frmSmartcardException(sce).ShowDialog();
                else libSmartCard.UI.MessageBoxes.Error(e.Exception.Message);
            };
            Application.Run(new frmMain());
        }
    }
}
