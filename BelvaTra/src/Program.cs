using System;
using System.Windows.Forms;

namespace BelvaTra
{
    internal static class Program
    {
        /// <summary>
        /// Starts the export program; optional arguments: language number, user name.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
