/*
 * Runs each end of the connector's channels as a separate mono process through ComHost and
 * collects the standard-output lines that start with "listener." as the calls the listener
 * received. Receive starts a proxy session, sends each message from its own short-lived process,
 * waits for two calls, checks for the named-pipe file, then writes a line to stop the proxy. The
 * tests check that two actions arrive once and in order over named pipes and over a channel chosen
 * by a registry value, which leaves no pipe file. They also check that stopping a second session
 * leaves the first one receiving, and that the file-system channel returns each stored message
 * once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using valvivex.it.AIS.Connector.IPC.Commands;
using valvivex.it.AIS.Connector.IPC.FileSystem;
using Xunit;

namespace Backend.Tests.AIS
{
    /// <summary>
    /// Each end of a channel is its own process, as in the practice: ComHost runs Proxy.Start with its
    /// listener (stopped by a line on its input, then Proxy.Stop), and ComHost runs InvokeCommand for
    /// each message sent, one process after the other.
    /// </summary>
    public class ConnectorTests
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        static string Request(string action, string id)
        {
            return "<AISrequest xmlns='http://schemas.datacontract.org/2004/07/DrareFen.Integra.Model'><Action>" + action + "</Action><ReferenceID>" + id + "</ReferenceID></AISrequest>";
        }

        /// <summary>
        /// Each argument is quoted, and the process runs in the test binaries' folder.
        /// MONO_IOMAP=all lets Mono resolve paths without regard to case or backslashes. Output
        /// lines arrive on another thread, so they are added under a lock on the list.
        /// </summary>
        static Process ComHost(List<string> lines, string type, params string[] call)
        {
            var info = new ProcessStartInfo("mono", string.Join(" ", new[] { "ComHost.exe", "valvivexitAIS.dll", type }.Concat(call).Select(a => "\"" + a + "\"")))
            {
                WorkingDirectory = Bin, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            return process;
        }

        /// <summary>
        /// Polls up to 300 times at 50 ms, about 15 seconds, and returns quietly on timeout, so the
        /// caller's assertions report the failure.
        /// </summary>
        static void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++) Thread.Sleep(50);
        }

        /// <summary>The listener's calls while the messages are sent to the session, one process each;
        /// piped tells whether the session listened on a named pipe.</summary>
        static List<string> Receive(string session, out bool piped, params string[] messages)
        {
            var lines = new List<string>();
            Process receiver = ComHost(lines, "valvivex.it.AIS.Connector.COM.Proxy", "Start", session, "listener", "--", "Stop");
            foreach (string message in messages)
                Assert.True(ComHost(new List<string>(), "valvivex.it.AIS.Connector.IPC.Commands.InvokeCommand", "SingleInvoke", "-", message, session).WaitForExit(20000));
            // Two is the number of messages every caller sends.
            WaitFor(() => { lock (lines) return lines.Count(l => l.StartsWith("listener.")) >= 2; });
            // Lines that arrive in the next half second are still counted, so a repeated call
            // makes the later count exceed two.
            Thread.Sleep(500);
            // Checked before the proxy is stopped, while its pipe file still exists.
            piped = File.Exists(Path.Combine(Path.GetTempPath(), "CoreFxPipe_valvivex.it.AIS.connector" + session));
            receiver.StandardInput.WriteLine();
            Assert.True(receiver.WaitForExit(20000));
            // Only the wait without a timeout also waits for the redirected output events to
            // finish, so no late line is missed.
            receiver.WaitForExit();
            return lines.Where(l => l.StartsWith("listener.")).ToList();
        }

        static void AssertBothInOrder(List<string> calls)
        {
            Assert.Equal(2, calls.Count);
            Assert.StartsWith("listener.SendAction(OpenPatient, <AISrequest", calls[0]);
            Assert.Contains("<ReferenceID>R1</ReferenceID>", calls[0]);
            Assert.StartsWith("listener.SendAction(PrintPrescription, <AISrequest", calls[1]);
            Assert.Contains("<ReferenceID>R2</ReferenceID>", calls[1]);
        }

        [Fact]
        public void NamedPipesBringEachActionOnceInOrder()
        {
            bool piped;
            AssertBothInOrder(Receive("T" + Guid.NewGuid().ToString("N"), out piped, Request("OpenPatient", "R1"), Request("PrintPrescription", "R2")));
            Assert.True(piped);
        }

        [Fact]
        public void AnotherSessionsStopLeavesTheRelayToTheFirst()
        {
            string first = "T" + Guid.NewGuid().ToString("N"), second = "T" + Guid.NewGuid().ToString("N");
            Func<string, bool> piped = name => File.Exists(Path.Combine(Path.GetTempPath(), "CoreFxPipe_valvivex.it.AIS.connector" + name));
            var lines = new List<string>();
            Process receiver = ComHost(lines, "valvivex.it.AIS.Connector.COM.Proxy", "Start", first, "listener", "--", "Stop");
            // The first proxy is awaited until both the pipe file without a session suffix and its
            // own pipe file exist.
            WaitFor(() => piped("") && piped(first));
            Process other = ComHost(new List<string>(), "valvivex.it.AIS.Connector.COM.Proxy", "Start", second, "listener", "--", "Stop");
            WaitFor(() => piped(second));
            other.StandardInput.WriteLine();
            Assert.True(other.WaitForExit(20000));

            // Sent without a session. Exactly one OpenPatient call must reach the first listener
            // after the second session has stopped.
            Assert.True(ComHost(new List<string>(), "valvivex.it.AIS.Connector.IPC.Commands.InvokeCommand", "Invoke", "-", Request("OpenPatient", "R1")).WaitForExit(20000));
            WaitFor(() => { lock (lines) return lines.Any(l => l.StartsWith("listener.")); });
            receiver.StandardInput.WriteLine();
            Assert.True(receiver.WaitForExit(20000));
            Assert.Contains("<ReferenceID>R1</ReferenceID>", Assert.Single(lines.Where(l => l.StartsWith("listener.SendAction(OpenPatient, "))));
        }

        [Fact]
        public void MdRChannelChosenByTheRegistryBringsEachActionOnceInOrder()
        {
            // Sets a local-machine registry value that selects the other channel. The finally
            // block removes it so that later tests do not switch channel too.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Melredex\Intermed"))
                key.SetValue("Server", "1");
            try
            {
                bool piped;
                AssertBothInOrder(Receive("T" + Guid.NewGuid().ToString("N"), out piped, Request("OpenPatient", "R1"), Request("PrintPrescription", "R2")));
                Assert.False(piped);
            }
            finally
            {
                using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Melredex\Intermed"))
                    key.DeleteValue("Server");
            }
        }

        [Fact]
        public void FileSystemChannelGivesEachMessageOnceInOrder()
        {
            // The channel's message files are counted here, so files left over from an earlier run
            // would spoil the waits.
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VALVIVEX", "Connector", "Messages");
            new FileSystemProcessComunication().Connect(null);
            InvokeCommand.InvokeWithChannel("OpenPatient", Request("OpenPatient", "R1"), "", "FileSystem");
            // Each send is awaited before the next, so the two files are written one after the
            // other.
            WaitFor(() => Directory.Exists(folder) && Directory.GetFiles(folder).Length == 1);
            InvokeCommand.InvokeWithChannel("PrintPrescription", Request("PrintPrescription", "R2"), "", "FileSystem");
            WaitFor(() => Directory.GetFiles(folder).Length == 2);

            Assert.Equal(Request("OpenPatient", "R1"), FileSystemProcessComunication.GetMessage().Trim());
            Assert.Equal(Request("PrintPrescription", "R2"), FileSystemProcessComunication.GetMessage().Trim());
            // Once both messages are taken, GetMessage gives an empty string.
            Assert.Equal("", FileSystemProcessComunication.GetMessage());
        }

        [Fact]
        public void FileSystemChannelKeepsMessagesSentTogetherApart()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VALVIVEX", "Connector", "Messages");
            new FileSystemProcessComunication().Connect(null);
            string[] sent = Enumerable.Range(1, 5).Select(i => Request("OpenPatient", "R" + i)).ToArray();
            foreach (string message in sent)
                InvokeCommand.InvokeWithChannel("OpenPatient", message, "", "FileSystem");
            WaitFor(() => Directory.Exists(folder) && Directory.GetFiles(folder).Length == sent.Length);

            // Both sides are sorted, so this checks only that each of the five messages comes back
            // exactly once, not their order.
            Assert.Equal(sent.OrderBy(m => m), sent.Select(m => FileSystemProcessComunication.GetMessage().Trim()).OrderBy(m => m));
        }
    }
}
