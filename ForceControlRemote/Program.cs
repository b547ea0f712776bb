/*
 * Starts ForceControlRemote before RemoteForm runs as the main window; the form's FormClosed calls
 * Stop.
 */
using System;
using System.Windows.Forms;

namespace ForceControlRemote
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            ForceControlRemote.Start();
            Application.Run(new RemoteForm());
        }
    }
}
