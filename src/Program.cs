/*
 * Starts the WinForms message loop on an STA thread with the monitor window.
 */
using System;
using System.Windows.Forms;

namespace HID_CardReader_Monitor
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new Main_Form());
        }
    }
}
