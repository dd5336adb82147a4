// Stand-in for the remote-desktop MdR connector assembly (valvivex.it.AIS.Connector.MdR.dll), which
// the connector loads from its own folder when HKLM\SOFTWARE\Melredex\Intermed "Server" is set. Its
// VirtualChannelProcessComunication carries the messages between the two ends on this machine: each
// listening end (Proxy.Start) has a folder named after its handle under <temp>/valvivex.it.AIS.Connector.MdR;
// Send drops the message there, Connect reads each message once, in the order sent, and queues it.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using valvivex.it.AIS.Connector.Common;
using valvivex.it.AIS.Connector.IPC;
using valvivex.it.AIS.Connector.Model;

namespace valvivex.it.AIS.Connector.MdR
{
    public class VirtualChannelProcessComunication : ProcessComunicationBase
    {
        static readonly string channels = Path.Combine(Path.GetTempPath(), "valvivex.it.AIS.Connector.MdR");

        public override void Connect(AISRequestQueue store)
        {
            Start(store);
            string channel = Directory.CreateDirectory(Path.Combine(channels, Context.UniqueName)).FullName;
            while (awake)
            {
                foreach (string file in Directory.GetFiles(channel, "*.msg").OrderBy(f => f, StringComparer.Ordinal))
                {
                    string message = File.ReadAllText(file);
                    File.Delete(file);
                    try
                    {
                        PostProcess(AISrequest.CreateFromXml<AISrequest>(message));
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "VirtualChannelProcessComunication.Connect");
                    }
                }
                Thread.Sleep(100);
            }
            Directory.Delete(channel, true);
        }

        /// <summary>Without a session the message goes to every listening end.</summary>
        public override bool Send(string message)
        {
            bool sent = false;
            if (Directory.Exists(channels))
            {
                foreach (string channel in Directory.GetDirectories(channels))
                {
                    sent |= Send(message, Path.GetFileName(channel));
                }
            }
            return sent;
        }

        public override bool Send(string message, string sessionId)
        {
            try
            {
                string channel = Path.Combine(channels, sessionId);
                if (!Directory.Exists(channel))
                {
                    return false;
                }
                string file = Path.Combine(channel, DateTime.UtcNow.Ticks.ToString("D19") + "_" + Guid.NewGuid().ToString("N"));
                File.WriteAllText(file + ".tmp", message);
                File.Move(file + ".tmp", file + ".msg");
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "VirtualChannelProcessComunication.Send");
                return false;
            }
        }
    }
}
