using System;
using valvivex.it.AIS.Connector.COM;
using valvivex.it.AIS.Connector.Model;
using valvivex.it.AIS.Connector.Common;

namespace valvivex.it.AIS.Connector.IPC
{
    /// <summary>
    /// Interfaccia del client di comunicazione fra processi.
    /// </summary>
    public interface IProcessComunicationClient
    {
        /// <summary>
        /// True only when the transport accepted the message. The InvokeCommand methods retry while
        /// it returns false.
        /// </summary>
        bool Send(string message);

        /// <summary>
        /// sessionId selects a per-session destination. The file-system transport ignores it.
        /// </summary>
        bool Send(string message, string sessionId);
    }
    
    /// <summary>
    /// Statatica del server di comunicazione fra processi
    /// </summary>
    public delegate void ProcessStatusChanged();

    /// <summary>
    /// Interfaccia del server di comunicazione fra processi
    /// </summary>
    public interface IProcessComunicationServer : IDisposable
    {

        /// <summary>
        /// Evento di notifica cambio stato
        /// </summary>
        event ProcessStatusChanged StatusChanged;

        /// <summary>
        /// Metodo di connessione
        /// </summary>
        /// <param name="store">Coda di processamento</param>
        void Connect(AISRequestQueue store);
    }

}
