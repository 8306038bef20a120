/*
 * Collects log text from this and other processes in one window. SendLogMessage finds the window,
 * packs the string into a fixed-size LogMessage buffer and sends it with WM_COPYDATA. On the
 * receiving side, WndProc unpacks payloads of the matching size and hands them to addLine.
 * Reception is skipped under Mono. A context menu clears the log, saves its lines to a text file
 * or closes the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Security;
using libPCSC;

namespace SydaTix
{
    /// <summary>
    /// Log window. Other processes find it by its title "Logger" and send text via WM_COPYDATA.
    /// </summary>
    public class frmLogger : Form
    {
        internal const int WM_COPYDATA = 0x004A;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RichTextBox rtbMain;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem speichernToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
       
        public frmLogger()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Text is appended as given, with no line break added.
        /// </summary>
        public void addLine(String sLine)
        {
            rtbMain.Focus();
            rtbMain.AppendText(sLine);
        }
        public void ClearLog()
        {
            rtbMain.Clear();
        }

        /// <summary>
        /// The window is found by the title "Logger", so changing this form's Text breaks delivery.
        /// SendMessage blocks until the receiver has handled the message, which is why freeing the
        /// buffer afterwards is fine.
        /// </summary>
        public static void SendLogMessage(String sMessage)
        {
            // If no window with this title is open, FindWindow returns IntPtr.Zero and no window
            // receives the text.
            IntPtr hWindow = NativeMethods.FindWindow(null, "Logger");
            LogMessage logMessage;
            logMessage.Message = sMessage;
            // Always the full fixed size: 4096 UTF-16 chars, 8192 bytes. Longer messages are cut
            // off.
            int iSize = Marshal.SizeOf(logMessage);
            IntPtr pAddr = Marshal.AllocHGlobal(iSize);
            try
            {
                Marshal.StructureToPtr(logMessage, pAddr, true);
                COPYDATASTRUCT cds = new COPYDATASTRUCT();
                cds.cbData = iSize;
                cds.lpData = pAddr;
                NativeMethods.SendMessage(hWindow, WM_COPYDATA, IntPtr.Zero, ref cds);
                int iError = Marshal.GetLastWin32Error();
            }
            finally
            {
                // The buffer is freed in finally, so it is released even if marshaling or sending
                // throws.
                Marshal.FreeHGlobal(pAddr);
            }
        }

        /// <summary>
        /// base.WndProc runs first, so every message, WM_COPYDATA included, still gets the form's
        /// normal handling.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Überschreiben von WndProc
            base.WndProc(ref m);
            // Only a WM_COPYDATA whose size equals LogMessage exactly is accepted. Other senders'
            // data is ignored, and dwData is not read.
            if (!HelperClass.IsRunningOnMono())
            {
                if (m.Msg == WM_COPYDATA)
                {
                    // lpData points at the system's copy of the sender's buffer, which stays valid
                    // only while this message is being handled.
                    COPYDATASTRUCT cds = (COPYDATASTRUCT)m.GetLParam(typeof(COPYDATASTRUCT));
                    // Example: a sender built with SizeConst 2048 sends 4096 bytes, which does not
                    // equal 8192, so its text is dropped.
                    if (cds.cbData == Marshal.SizeOf(typeof(LogMessage)))
                    {
                        LogMessage logMessage = (LogMessage)Marshal.PtrToStructure(cds.lpData, typeof(LogMessage));
                        addLine(logMessage.Message);
                    }
                }
            }
        }

        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClearLog();
        }

        private void speichernToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // Lines splits the text at line breaks, so texts appended without a break end up
                // on a single saved line.
                System.IO.File.WriteAllLines(saveFileDialog1.FileName, rtbMain.Lines);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The one context menu is attached to both the text box and the form, so right-clicking
        /// either shows Clear, Speichern and Exit.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rtbMain = new System.Windows.Forms.RichTextBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.speichernToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // rtbMain
            // 
            this.rtbMain.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.rtbMain.ContextMenuStrip = this.contextMenuStrip1;
            this.rtbMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rtbMain.Location = new System.Drawing.Point(0, 0);
            this.rtbMain.Name = "rtbMain";
            this.rtbMain.Size = new System.Drawing.Size(682, 637);
            this.rtbMain.TabIndex = 0;
            this.rtbMain.Text = "";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.clearToolStripMenuItem,
            this.speichernToolStripMenuItem,
            this.toolStripMenuItem1,
            this.exitToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(127, 76);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.clearToolStripMenuItem.Text = "Clear";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            // 
            // speichernToolStripMenuItem
            // 
            this.speichernToolStripMenuItem.Name = "speichernToolStripMenuItem";
            this.speichernToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.speichernToolStripMenuItem.Text = "Speichern";
            this.speichernToolStripMenuItem.Click += new System.EventHandler(this.speichernToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(123, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "txt";
            this.saveFileDialog1.Filter = "Text-Dateien|*.txt";
            this.saveFileDialog1.Title = "Speichern unter";
            // 
            // frmLogger
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(682, 637);
            this.ContextMenuStrip = this.contextMenuStrip1;
            this.Controls.Add(this.rtbMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Name = "frmLogger";
            this.ShowIcon = false;
            this.Text = "Logger";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The field order and pointer-sized fields must match the Win32 COPYDATASTRUCT layout.
        /// </summary>
        internal struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Sender and receiver must share this layout, because the receiver compares cbData against
        /// its size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct LogMessage
        {
            /// <summary>
            /// ByValTStr embeds a fixed char array in the struct and keeps the last slot for the
            /// terminator, so at most 4095 characters arrive.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)]
            public String Message;
        }

        /// <summary>
        /// Tells the runtime to skip the security stack walk on each call into these imports.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurityAttribute]
        internal class NativeMethods
        {
            /// <summary>
            /// The ref parameter passes the address of the COPYDATASTRUCT as lParam, which is the
            /// form WM_COPYDATA expects.
            /// </summary>
            [DllImport("user32.DLL", CharSet = System.Runtime.InteropServices.CharSet.Auto, EntryPoint = "SendMessage", SetLastError = true)]
            public static extern IntPtr SendMessage(
                IntPtr hWnd,
                int Msg,
                IntPtr wParam,
                ref COPYDATASTRUCT lParam);

            /// <summary>
            /// A null class name matches windows of any class, so only the title decides, and the
            /// first matching top-level window is used.
            /// </summary>
            [DllImport("User32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern IntPtr FindWindow(String lpClassName, String lpWindowName);
        }
    }
}
