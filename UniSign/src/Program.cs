/*
 * Runs the Windows Forms message loop on FormMain, passing the command-line arguments.
 */
using System;
using System.Windows.Forms;

namespace UniSign
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new FormMain(args));
        }
    }
}
