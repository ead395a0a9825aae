/*
 * Starts the application: enables visual styles, sets controls to GDI text rendering by default
 * and runs Form1's message loop until the form closes.
 */
using System;
using System.Windows.Forms;

namespace Quadconverter
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
