using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace valvivex.it.AIS.Connector.IPC.WindowMessage
{
    /// <summary>
    /// Delegato per la gestione del messaggio ricevuto.
    /// </summary>
    /// <param name="message"></param>
    internal delegate void MessageReceived(string message);

    /// <summary>
    /// Classe per la gestione dei Windows Messages
    /// </summary>
    internal class WindowMessageHandle : NativeWindow, IDisposable
    {
        /// <summary>
        /// Maps ids from RegisterWindowMessage to action names. The same string gives the same id
        /// system-wide, so other processes can post these actions.
        /// </summary>
        private Dictionary<int, string> actions;
        private bool disposed;

        /// <summary>
        /// Gestione dell'evento ricezione di un messaggio.
        /// </summary>
        public event MessageReceived MessageReceived;

        /// <summary>
        /// All'interno dell'hash vengono memorizzate tutte le azioni che l'applicazione intende gestire
        /// </summary>
        public WindowMessageHandle(string WINDOWTITLE_SERVER, string[] messages)
        {
            if (WindowMessage.getWindowId(null, WINDOWTITLE_SERVER) != IntPtr.Zero)
            {
                this.ReleaseHandle();
            }

            foreach (string message in messages)
            {
                RegisterActions(message);
            }

            // Other processes find this window by this caption.
            CreateParams parms = new CreateParams();
            parms.Caption = WINDOWTITLE_SERVER;

            this.CreateHandle(parms);
        }

        private void RegisterActions(string action)
        {
            if (actions == null)
            {
                actions = new Dictionary<int, string>();
            }
            int key = WindowMessage.RegisterWindowMessage(action);
            // A duplicate action name gets the same id again, so Add throws ArgumentException.
            actions.Add(key, action);
        }

        private string GetActionById(int key)
        {
            string value;
            // An unknown id gives null.
            actions.TryGetValue(key, out value);
            return value;
        }

        /// <summary>
        /// Redefined WndProc, intercepts Windows messages and generate an event MessageReceived.
        /// </summary>
        /// <param name="m"></param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, UnmanagedCode = true), System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, UnmanagedCode = true)]
        protected override void WndProc(ref Message m)
        {
            // The event gets the action name only. The message then still goes to default
            // processing.
            if (null != actions && actions.Keys.Contains(m.Msg) && MessageReceived != null)
            {
                // Runs on the thread that created the window handle.
                MessageReceived(GetActionById(m.Msg));
            }
            base.WndProc(ref m);
        }

        #region IDisposable
        #region IDisposable Members

        /// <summary>
        /// Dispose, implements IDisposable interface.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// ReleaseHandle detaches the handle without destroying the window.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (!Handle.Equals(IntPtr.Zero))
                {
                    ReleaseHandle();
                }
            }
            disposed = true;
        }
        #endregion

        #region Finalizer

        /// <summary>
        /// Finalizer.
        /// </summary>
        ~WindowMessageHandle()
        {
            // The finalizer also releases the handle.
            Dispose(false);
        }
        #endregion
        #endregion
    }
}
