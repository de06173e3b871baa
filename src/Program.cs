/*
 * Runs the Windows Forms message loop with MainWidget as main window.
 */
using System;
using System.Windows.Forms;
using DralaVel.Controls;

namespace DralaVel
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainWidget());
        }
    }
}
