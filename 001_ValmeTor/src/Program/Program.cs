/*
 * Checks that the client's connection string was passed, connects to the client UI through it,
 * hands the resulting application object to the add-on, then runs a message loop until the add-on
 * raises Exiting.
 */
using System;
using System.Windows.Forms;

namespace ValmeTor
{
    /// <summary>The add-on's process: the client starts it with its connection string as the only argument.</summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: BxPPSAddOn.exe <connection string of the client>");
                return 1;
            }
            SAPbouiCOM.SboGuiApi sboGuiApi = new SAPbouiCOM.SboGuiApiClass();
            sboGuiApi.Connect(args[0]);
            ValmeTor addOn = new ValmeTor();
            addOn.Exiting += delegate { Application.Exit(); };
            addOn.Connect(sboGuiApi.GetApplication(-1));
            // Main returns 0 only after Application.Exit ends this loop.
            Application.Run();
            return 0;
        }
    }
}
