using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Backend.Tests
{
    /// <summary>
    /// The stubs/Services stand-in, listening on the given port (a free one when none is given) and
    /// keeping what it is sent in the folder; stopped when disposed.
    /// </summary>
    public sealed class ServicesStandIn : IDisposable
    {
        public readonly int Port;
        private readonly Process process;

        public ServicesStandIn(string folder, int port = 0, string apiKey = "")
        {
            if (port == 0)
            {
                var free = new TcpListener(IPAddress.Loopback, 0);
                free.Start();
                port = ((IPEndPoint)free.LocalEndpoint).Port;
                free.Stop();
            }
            Port = port;
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Services.exe");
            process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {port} \"{folder}\" {apiKey}") { UseShellExecute = false, RedirectStandardOutput = true });
            process.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}
