/*
 * Sends a message to the other process on a background thread and returns at once. Each method
 * resolves the shared channel through Context and repeats Send until it reports success or the
 * retry window closes. The caller never learns the outcome. The variants differ only in whether a
 * session target and an explicit channel name are used.
 */
using System;
using System.Diagnostics;
using System.Threading;
using valvivex.it.AIS.Connector.Common;

namespace valvivex.it.AIS.Connector.IPC.Commands
{
    public static class InvokeCommand
    {
        public static void Invoke(string action, string message)
        {
            Log.Information("Invoke-"+ action, "Invoke-" + action);
            // Retries follow each other with no pause. The stopwatch starts only after the first
            // attempt returns, so the 10-second window excludes that first Send. Example: with no
            // server and the default 3000 ms connect timeout per named-pipe attempt, this gives
            // about five attempts, roughly 15 seconds in all.
            Thread thread = new Thread(() =>
            {
                bool result = false;
                var stopWatch = new Stopwatch();
                while (true)
                {
                    result = Context.ResolveProcessComunication().Send(message);
                    if (!stopWatch.IsRunning)
                    {
                        stopWatch.Start();
                    }
                    if (result)
                        break;
                    var ts = stopWatch.Elapsed;
                    if (ts.TotalSeconds > 10)
                        break;
                }
            });
            thread.Start();
        }

        public static void SingleInvoke(string action, string message, string sessionID)
        {
            Log.Information("SingleInvoke-" + sessionID, "SingleInvoke");
            Thread thread = new Thread(() =>
            {
                bool result = false;
                var stopWatch = new Stopwatch();
                while (true)
                {
                    result = Context.ResolveProcessComunication().Send(message, sessionID);
                    if (!stopWatch.IsRunning)
                    {
                        stopWatch.Start();
                    }
                    if (result)
                        break;
                    var ts = stopWatch.Elapsed;
                    if (ts.TotalSeconds > 10)
                        break;
                }
            });
            thread.Start();
        }

        public static void InvokeWithChannel(string action, string message, string sessionID, string channel)
        {
            Log.Information("InvokeWithChannel-" + sessionID, "InvokeWithChannel");
            Thread thread = new Thread(() =>
            {
                bool result = false;
                var stopWatch = new Stopwatch();
                while (true)
                {
                    // Because Context caches the resolved channel, the channel argument only takes
                    // effect if no channel object was created before this call.
                    var collector = Context.ResolveProcessComunication(channel);
                    // An empty session id uses the session-less Send. What a session id selects
                    // depends on the channel: the file-system channel ignores it.
                    if (String.IsNullOrEmpty(sessionID))
                    {
                        result = collector.Send(message);
                    }
                    else
                    {
                        result = collector.Send(message, sessionID);
                    }
                    if (!stopWatch.IsRunning)
                    {
                        stopWatch.Start();
                    }
                    if (result)
                        break;
                    var ts = stopWatch.Elapsed;
                    if (ts.TotalSeconds > 10)
                        break;
                }
            });
            thread.Start();
        }       
    }
}
