using System;
using System.Windows.Forms;

namespace PDF_Scanner
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // No splash window here, so the main form attaches its menu at once.
            Application.Run(new MainForm(IntPtr.Zero));
        }
    }
}
