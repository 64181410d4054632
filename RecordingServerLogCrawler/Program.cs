/*
 * Starts the application by enabling visual styles and default text rendering, then runs the main
 * form's message loop until it closes.
 */
using System;
using System.Windows.Forms;

namespace RecordingServerLogCrawler
{
    static class Program
    {
        /// <summary>
        /// Startup point.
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
