/*
 * Declares the two callback shapes through which COM clients receive an action name and its
 * message: a COM-visible delegate and a listener interface with the same signature.
 */
using System.Windows.Forms;
using valvivex.it.AIS.Connector.IPC.WindowMessage;
using valvivex.it.AIS.Connector.IPC.NamedPipe;
using valvivex.it.AIS.Connector.IPC.FileSystem;
using valvivex.it.AIS.Connector.Model;
using System.Runtime.InteropServices;
using valvivex.it.AIS.Connector.Common;
using valvivex.it.AIS.Connector.IPC.Commands;
using valvivex.it.AIS.Connector.IPC;

namespace valvivex.it.AIS.Connector.COM
{
    [ComVisible(true)]
    public delegate void SendAction(string action, string message);

    [ComVisible(true)]
    public interface IListener
    {
        void SendAction(string action, string message);
    }
}
