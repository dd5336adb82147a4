// Stand-in for the IGEA program that the AIS connector's IgeaService.CreateInvoice starts: it
// records the arguments it was started with, one start a line, in Igea.txt beside itself.
using System;
using System.IO;

namespace Igea
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Igea.txt");
            File.AppendAllText(file, string.Join(" ", args) + Environment.NewLine);
        }
    }
}
