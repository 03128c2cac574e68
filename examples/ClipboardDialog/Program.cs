using System;
using System.Windows.Forms;

// Opens FQP's ClipboardDialog as another program would.
static class Program
{
    [STAThread]
    static void Main()
    {
        Application.Run(new FQP.ClipboardDialog());
    }
}
