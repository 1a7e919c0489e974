/*
 * Starts the application by joining a MainForm to a MainPresenter and running the form's message
 * loop.
 */
using System;
using System.Windows.Forms;
using LorleLix;

namespace DKDibalConfig
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            var form = new MainForm();
            new MainPresenter(form);
            Application.Run(form);
        }
    }
}
