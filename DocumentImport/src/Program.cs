/*
 * Turns on visual styles and runs the main form until it closes.
 */
using System;
using System.Windows.Forms;

namespace Document_Import
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new frmMain());
        }
    }
}
