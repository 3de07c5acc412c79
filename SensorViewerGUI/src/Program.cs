/*
 * Starts the viewer: enables visual styles and text rendering before any form exists, then runs
 * MainForm's message loop on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace SensorViewerGUI
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
