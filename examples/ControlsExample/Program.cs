using System;
using System.Windows.Forms;
using DORLAVIO.Ctrls;

namespace ControlsExample
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Mono has no compatible-text-rendering default for GControl to read: text is drawn
            // through GDI+.
            GControl.UseCompatibleTextRenderingDefault = true;
            Application.EnableVisualStyles();
            Application.Run(new ExampleForm());
        }
    }
}
