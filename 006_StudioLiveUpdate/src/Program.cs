/*
 * Exits without doing anything when there are no arguments or when no internet connection is
 * reported; otherwise it runs one LiveUpdate pass on the STA main thread and ignores the result.
 */
using System;
using System.Windows.Forms;

namespace StudioLiveUpdate
{
    internal static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Application.Exit();
                return;
            }

            Function function = new Function();
          
            if (function.IsConnected() == false)
            {
                Application.Exit();
                return;
            }
            
            function.LiveUpdate(args);            
        }
    }
}
