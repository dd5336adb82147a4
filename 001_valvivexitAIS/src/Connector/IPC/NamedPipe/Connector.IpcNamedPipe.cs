/*
 * Carries messages between processes over named pipes, one connection per message. A sender
 * connects, writes UTF-8 text and waits until the receiver has taken it; the receiver creates a
 * fresh server pipe, reads until the sender closes, and loops. Each instance listens on the fixed
 * endpoint name, or on that name plus its UniqueName. With a suffixed name it also listens on the
 * fixed name when that name is free, relaying whatever arrives there to the first pipe whose name
 * contains the endpoint. A special stop text ends the listening loop of the pipe it is written to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using valvivex.it.AIS.Connector.Common;
using valvivex.it.AIS.Connector.Model;
using System.IO.Pipes;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace valvivex.it.AIS.Connector.IPC.NamedPipe
{
    static class NamedPipe
    {
        #region Win32

        /// <summary>
        /// Field order and the fixed string sizes follow the Win32 WIN32_FIND_DATA layout, which
        /// FindFirstFile and FindNextFile fill while enumerating the pipe namespace.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct WIN32_FIND_DATA
        {
            public uint dwFileAttributes;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
            public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr FindFirstFile(string lpFileName,
            out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool FindNextFile(IntPtr hFindFile,
            out WIN32_FIND_DATA lpFindFileData);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool FindClose(IntPtr hFindFile);

        #endregion

        #region Listen

        /// <summary>
        /// Verifica i messaggi arrivati sulla named pipe.
        /// </summary>
        public static string Listen(string pipeName)
        {
            string messageReceived = string.Empty;

            try
            {
                #region Server side - PipeAccessRules

                // Su Linux la pipe è un socket Unix, senza gli account di Windows.
                System.IO.Pipes.PipeSecurity pipeSecurity = null;
                if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    pipeSecurity = new PipeSecurity();
                    // Allow Users read and write access to the pipe. 
                    pipeSecurity.AddAccessRule(new PipeAccessRule("Users", PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow));
                    // Besides the Users read/write rule, the owner of the current identity gets
                    // full control of the pipe.
                    pipeSecurity.AddAccessRule(new PipeAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().Owner, PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
                }

                #endregion

                // Doubled backslashes in the name are collapsed first. -1 requests the maximum
                // number of server instances for this name, the direction is inbound only, and on
                // non-Windows platforms the security object is null.
                using (NamedPipeServerStream pipeStream = new NamedPipeServerStream(pipeName.Replace(@"\\", @"\"), PipeDirection.In, -1, PipeTransmissionMode.Byte, PipeOptions.WriteThrough, int.MaxValue, int.MaxValue, pipeSecurity, HandleInheritability.None))
                {
                    pipeStream.WaitForConnection();

                    using (StreamReader reader = new StreamReader(pipeStream))
                    {
                        // ReadToEnd blocks until the client closes its end, so each connection
                        // carries exactly one message, with no length prefix or terminator.
                        messageReceived = reader.ReadToEnd();
                    }

                    pipeStream.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged, and the method returns an empty string, which the
                // listening loops treat as nothing received.
                Log.Error(ex, "NamedPipe.Listen");
            }
            Log.Information(messageReceived, "NamedPipe.Listen");
            return messageReceived;
        }

        #endregion

        #region Send Pipe

        /// <summary>
        /// Metodo per l'invio di messaggi su una named pipe.
        /// </summary>
        /// <param name="pipeName">Nome della named pipe.</param>
        /// <param name="message">Messaggio</param>
        /// <param name="timeOut">Tempo da aspettare per accodare il messaggio</param>
        public static bool Send(string pipeName, string message, int timeOut = 3000)
        {
            NamedPipeClientStream pipeStream = null;
            var result = false;
            Log.Information(message, "NamedPipe.Send");
            try
            {
                bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
                // On Windows the client is write-only. Elsewhere it opens both directions, because
                // it later reads from the socket to learn that the server has closed.
                pipeStream = new NamedPipeClientStream(".", pipeName, windows ? PipeDirection.Out : PipeDirection.InOut, PipeOptions.WriteThrough);
                // Throws TimeoutException when no server instance accepts within timeOut
                // milliseconds, which turns into a false result.
                pipeStream.Connect(timeOut);
                byte[] bytex = Encoding.UTF8.GetBytes(message);
                pipeStream.Write(bytex, 0, bytex.Length);
                if (windows)
                {
                    // Blocks until the server has read every byte, so true means the message was
                    // delivered, not merely buffered.
                    pipeStream.WaitForPipeDrain();
                }
                else
                {
                    // Su Linux la pipe è un socket Unix e WaitForPipeDrain non c'è: il server ha preso il messaggio
                    // quando chiude la connessione accettata; se la lascia cadere senza accettarla, il socket è resettato.
                    var socket = (System.Net.Sockets.Socket)pipeStream.SafePipeHandle.GetType().GetProperty("NamedPipeSocket", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(pipeStream.SafePipeHandle);
                    System.Net.Sockets.SocketError error;
                    socket.Shutdown(System.Net.Sockets.SocketShutdown.Send);
                    // Blocks until the server closes the accepted connection; only a Success code
                    // counts as delivery.
                    socket.Receive(new byte[1], 0, 1, System.Net.Sockets.SocketFlags.None, out error);
                    if (error != System.Net.Sockets.SocketError.Success)
                    {
                        throw new IOException("NamedPipe.Send: " + error);
                    }
                }
                result = true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "NamedPipe.Send");
            }
            finally
            {
                // Cleanup runs on every path, including after a timeout when the stream never
                // connected.
                if (pipeStream != null)
                {
                    if (pipeStream.IsConnected) { pipeStream.Flush(); }
                    pipeStream.Close();
                    pipeStream.Dispose();
                }
            }
            return result;
        }

        #endregion

        #region Find a Client

        /// <summary>
        /// Metodo per ricavare tutte le named pipe in attesa
        /// </summary>
        /// <param name="pipe"></param>
        public static List<string> GetNamedPipes(string pipe)
        {
            List<string> results = new List<string>();
            WIN32_FIND_DATA findData;

            // Lists every pipe on the machine and keeps the names that contain pipe as a
            // substring. GetNamedPipes(endpoint) therefore also returns every suffixed instance
            // pipe, as bare names without the \\.\pipe\ prefix.
            IntPtr findHandle = FindFirstFile(@"\\.\pipe\*", out findData);

            if (findData.cFileName.Contains(pipe))
            {
                results.Add(findData.cFileName);
            }

            while (FindNextFile(findHandle, out findData))
            {
                if (findData.cFileName.Contains(pipe))
                {
                    results.Add(findData.cFileName);
                }
            }

            FindClose(findHandle);
            // Sorted with the default string comparer, so for a given set of names the relay
            // always picks the same first pipe; the list is also printed to the console.
            results.Sort();

            foreach (string pipeName in results)
            {
                Console.WriteLine(pipeName);
            }

            return results;
        }

        #endregion

        #region Exist Pipe

        public static bool ExistNamedPipes(string pipe)
        {
            // After the substring filter, this requires an exact match, so it is true only if some
            // process listens on precisely that name, not merely on a suffixed one.
            return NamedPipe.GetNamedPipes(pipe).Any(p => p == pipe);
        }

        #endregion
    }


    /// <summary>
    /// Named-pipe channel. Its server side blocks inside Connect serving its own pipe, and its Send
    /// methods act as clients of the fixed pipe or a session pipe.
    /// </summary>
    class NamedPipeProcessComunication : ProcessComunicationBase
    {
        /// <summary>
        /// Control text that ends a listening loop instead of being parsed as a request; the relay
        /// class uses the same text.
        /// </summary>
        private readonly string _stopListenMessage = "valvivex.it.AIS.Connector.STOP_NAMED_PIPE_LISTEN";
        string _currentPipe;
        RetroBuild130 oldServerPipe;

        /// <summary>
        /// UniqueName must be set before this call, since both names are upper-cased. Example: with
        /// UniqueName "A1" the pipe is "valvivex.it.AIS.connectorA1", which a client reaches with
        /// Send(message, "A1"). With UniqueName equal to the endpoint in any mix of case, the fixed
        /// name itself is used and no relay starts.
        /// </summary>
        public override void Connect(AISRequestQueue store)
        {
            // The queue is passed to the base class before any listening begins.
            Start(store);
            if (Context.endpoint.ToUpper() == Context.UniqueName.ToUpper())
            {
                _currentPipe = Context.endpoint;
            }
            else
            {
                _currentPipe = Context.endpoint + Context.UniqueName;
            }
            // Backslashes are stripped, so the suffix cannot add a path separator to the pipe
            // name.
            _currentPipe = _currentPipe.Replace(@"\", "");
            Log.Information("Connect-endpoint-" + Context.endpoint, "Connect-endpoint-" + Context.endpoint);
            Log.Information("Connect-currentPipe-" + _currentPipe, "Connect-currentPipe-" + _currentPipe);
            // With a suffixed name, the instance also tries to serve the fixed name, so senders
            // that use Send without a session still reach an instance.
            if (_currentPipe != Context.endpoint)
            {
                oldServerPipe = new RetroBuild130();
                oldServerPipe.ConnectAsync();
            }
            // Blocks the calling thread in the listening loop; Connect returns only after
            // listening stops.
            this.StartSync(_currentPipe);
        }

        /// <summary>
        /// The base stop runs first, then the relay stops, and the stop text sent last to this
        /// instance's own pipe releases the Listen call blocked waiting for a connection.
        /// </summary>
        public override void Stop()
        {
            Log.Information("Stop", "NamedPipeProcessComunication.Stop");
            base.Stop();
            if (oldServerPipe != null)
                oldServerPipe.Stop();
            //Se all'avvio del servizio è stato collegato un pipe Client anchorato questo viene staccato.
            NamedPipe.Send(_currentPipe, this._stopListenMessage, Context.SendTimeOut);
        }

        /// <summary>
        /// Ascolto dei messaggi da remoto.
        /// </summary>
        private void StartSync(string pipeName)
        {
            try
            {
                Log.Information("StartSync", "NamedPipeProcessComunication.StartSync");
                while (awake)
                {
                    string messageReceived = NamedPipe.Listen(pipeName);
                    // An empty result means Listen failed or the client sent nothing, and the loop
                    // simply listens again.
                    if (!string.IsNullOrEmpty(messageReceived) && messageReceived != this._stopListenMessage)
                    {
                        // è arrivato un messaggio lo processo e riattivo il thread
                        var request = AISrequest.CreateFromXml<AISrequest>(messageReceived);
                        // Parsing and processing run on the listening thread. An exception from
                        // either leaves the loop through the catch below, after which this pipe is
                        // no longer served.
                        PostProcess(request);
                    }
                    else
                    {
                        Log.Information("StartSyncNOTPROCESS", "NamedPipeProcessComunication.StartSyncNOTPROCESS");
                    }
                    // The stop text clears awake and leaves the loop at once.
                    if (messageReceived == this._stopListenMessage)
                    {
                        awake = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "NamedPipeProcessComunication.StartSync");
            }
        }

        public override bool Send(string message)
        {
            // Goes to the fixed endpoint, served either by an instance whose UniqueName equals it
            // or by a relay.
            return NamedPipe.Send(Context.endpoint, message, Context.SendTimeOut);
        }

        public override bool Send(string message, string sessionId)
        {
            // Appends the session id directly to the endpoint. This matches the name built in
            // Connect when the id equals that instance's UniqueName with backslashes removed.
            return NamedPipe.Send(Context.endpoint + sessionId, message, Context.SendTimeOut);
        }

        class RetroBuild130
        {
            private readonly string _stopListenMessage = "valvivex.it.AIS.Connector.STOP_NAMED_PIPE_LISTEN";
            /// <summary>
            /// True only while this relay's own listening thread is running.
            /// </summary>
            private bool awake_1_3_0 = false;

            //Clean old Pipe Version
            public void ConnectAsync()
            {
                // The relay starts only when no process currently has a pipe named exactly the
                // endpoint.
                if (NamedPipe.ExistNamedPipes(Context.endpoint) == false)
                {
                    awake_1_3_0 = true;
                    // Runs on its own thread, so Connect can go on to block in the instance's main
                    // loop.
                    Thread thread = new Thread(() => StartSync_1_3_0(Context.endpoint));
                    thread.Start();
                }
            }

            private void StartSync_1_3_0(string pipeName)
            {
                try
                {
                    Log.Information("StartSync_1_3_0", "NamedPipeProcessComunication.StartSync_1_3_0");
                    while (awake_1_3_0)
                    {
                        string messageReceived = NamedPipe.Listen(pipeName);
                        // Messages are relayed as raw text, without being parsed.
                        if (!string.IsNullOrEmpty(messageReceived) && messageReceived != this._stopListenMessage)
                        {
                            // è arrivato un messaggio lo processo e riattivo il thread
                            SendAll(messageReceived);
                        }
                        else
                        {
                            Log.Information("StartSync_1_3_0NOTPROCESS", "NamedPipeProcessComunication.StartSync_1_3_0NOTPROCESS");
                        }
                        if (messageReceived == this._stopListenMessage)
                        {
                            awake_1_3_0 = false;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "NamedPipeProcessComunication.StartSync_1_3_0");
                }
            }

            /// <summary>
            /// Metodo per l'invio del messaggio su tutti i client in attesa
            /// </summary>
            /// <param name="message"></param>
            private bool SendAll(string message)
            {
                try
                {
                    // The candidates are all pipes whose name contains the endpoint, sorted; only
                    // the first one receives the message, and the method returns true whatever the
                    // outcome.
                    var allPipeStream = NamedPipe.GetNamedPipes(Context.endpoint);
                    if (allPipeStream.Count > 0)
                    {
                        NamedPipe.Send(allPipeStream[0], message, Context.SendTimeOut);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "SendAll");
                }
                return true;
            }

            public void Send(string message)
            {
                NamedPipe.Send(Context.endpoint, message, Context.SendTimeOut);
            }

            internal void Stop()
            {
                Log.Information("Stop", "NamedPipeProcessComunication.Stop_1_3_0");
                // Solo il proprio ascolto: la pipe fissa può essere di un'altra istanza, che resta in ascolto.
                if (awake_1_3_0)
                {
                    // Writing the stop text to the fixed endpoint wakes this relay's blocked
                    // Listen call, so its loop can end.
                    this.Send(this._stopListenMessage);
                }
            }
        }
    }
}
