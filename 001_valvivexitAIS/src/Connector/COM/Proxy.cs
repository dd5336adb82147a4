/*
 * Connects a COM or unmanaged host to an inter-process channel. Start stores the name in Context,
 * creates a message window named with that name plus a new GUID, and runs the channel's Connect on
 * a background thread that shares one AISRequestQueue with this class. When the channel raises
 * StatusChanged, IPC_StatusChanged posts the queue-changed message to that window. The message
 * handler then drains the queue through PollingActions, and each request goes to the COM listener,
 * the unmanaged callback and OnSendAction. Start must run first, because the queue and the window
 * exist only after it.
 */
using System;
using System.Threading;
using valvivex.it.AIS.Connector.Common;
using valvivex.it.AIS.Connector.Model;
using valvivex.it.AIS.Connector.IPC;
using System.Runtime.InteropServices;
using valvivex.it.AIS.Connector.IPC.WindowMessage;

namespace valvivex.it.AIS.Connector.COM
{
    [ComVisible(true)]
    public class Proxy
    {
       
        /// <summary>
        /// Stays empty until Start runs. Start sets it to NameHandle followed by a GUID, so each
        /// window Start creates has its own name. IPC_StatusChanged sends to this name.
        /// </summary>
        string _currentWindowHandle = string.Empty;
        /// <summary>
        /// COM Interface
        /// </summary>
        IListener listener;

        /// <summary>
        /// Delegate di funzione ed evento nota dal luto managed
        /// </summary>
        SendAction SendActionCallback;
        /// <summary>
        /// Raised by SendAction with the sender set to a two-element string array, action then
        /// message, and with null event args.
        /// </summary>
        public event EventHandler OnSendAction;

        /// <summary>
        /// While this is non-null, a later Start does not create the queue or the channel thread
        /// again. Stop sets it back to null.
        /// </summary>
        Thread comunicationChannel;
        /// <summary>
        /// La coda delle azioni ricevute dal SISS/CUP
        /// </summary>
        AISRequestQueue queueActions;
        /// <summary>
        /// Window that receives Context.QueueChanged. It is created only while this field is null.
        /// </summary>
        WindowMessageHandle messageHandle;

        public void Start(string NameHandle, IListener listener)
        {
            Log.Information("Start NameHandle: " + NameHandle, "Proxy.Start");
            // While a listener is held, a listener passed to a later Start is ignored. Stop clears
            // it.
            if (this.listener == null)
            {
                this.listener = listener;
            }

            if (messageHandle == null)
            {
                // The plain name, without the GUID, goes into shared Context. IPC_StatusChanged
                // checks it before signalling.
                Context.UniqueName = NameHandle;
                _currentWindowHandle = NameHandle + Guid.NewGuid().ToString();
                messageHandle = new WindowMessageHandle(_currentWindowHandle, new string[] { Context.QueueChanged });
                messageHandle.MessageReceived += new MessageReceived(messageHandle_MessageReceived);
            }
            if (comunicationChannel == null)
            {
                // The queue is created here, so PollingActions and both handlers depend on Start
                // having run. The same queue object is handed to Connect, which fills it from the
                // other side.
                queueActions = new AISRequestQueue();
                IProcessComunicationServer ipc = Context.ResolveProcessComunication();
                ipc.StatusChanged += new ProcessStatusChanged(IPC_StatusChanged);
                // Connect runs on its own thread, so Start returns without waiting for the
                // connection.
                comunicationChannel = new Thread(()=> ipc.Connect(queueActions));
                comunicationChannel.Start();
            }
            // For a name containing ".POLLING", whatever is already queued is drained at once on
            // the caller's thread.
            if (NameHandle.Contains(".POLLING"))
            {
                PollingActions();
            }
        }

        /// <summary>
        /// The int is used as a native function pointer and wrapped as a SendAction delegate. The
        /// delegate is stored after Start, so requests drained by a ".POLLING" start never reach
        /// it.
        /// </summary>
        public void UnmanagedStart(string NameHandle, int sendActionPointer)
        {
            Start(NameHandle, null);
            IntPtr functionPointer = new IntPtr(sendActionPointer);
            SendActionCallback = (SendAction)(Marshal.GetDelegateForFunctionPointer(functionPointer, typeof(SendAction)));
        }

        public void SetContext(string SessionId, string Channel)
        {
            Context.Session = SessionId;
            Context.Channel = Channel;
        }

        public void Stop()
        {
            // The fields are only cleared here. A later Start therefore builds a new queue, window
            // and channel thread.
            Context.ResolveProcessComunication().Stop();
            if(comunicationChannel != null)
            {
                comunicationChannel = null;
            }
            if (listener != null)
            {
                listener = null;
            }
            if(messageHandle != null)
            {
                messageHandle = null;
            }
            Log.Information("Stop UniqueName: " + Context.UniqueName, "Proxy.Stop");
            
            Log.Flush();
        }

        public void UnmanagedStop()
        {
            Stop();
            if(SendActionCallback != null)
            {
                SendActionCallback = null;
            }
        }

        public void Invoke(string action, string message)
        {
            valvivex.it.AIS.Connector.IPC.Commands.InvokeCommand.Invoke(action, message);
        }

        /// <summary>
        /// Evento scatenato dalla gestione dei messaggi sulla coda delle azioni
        /// Invoca @PollingActions e consuma la coda
        /// </summary>
        private void IPC_StatusChanged()
        {
            try
            {
                // Nothing is sent until Start has set Context.UniqueName. Posting to this
                // instance's window moves the drain into messageHandle_MessageReceived instead of
                // doing it here.
                if (string.IsNullOrEmpty(Context.UniqueName) == false)
                {
                    Log.Information(Context.UniqueName + " - " + queueActions.Count.ToString(), "Proxy.StatusChanged");
                    WindowMessage.SendMessage(_currentWindowHandle, Context.QueueChanged);
                }
            }
            catch (Exception error)
            {
                Log.Error(error, "Proxy.StatusChanged");
            }
        }

        /// <summary>
        /// Any message the window delivers triggers a full drain. Errors are logged and not
        /// rethrown.
        /// </summary>
        void messageHandle_MessageReceived(string message)
        {
            try
            {
                Log.Information("messageHandle_MessageReceived - " + queueActions.Count.ToString(), "Proxy.messageHandle_MessageReceived");
                PollingActions();
            }
            catch (Exception error)
            {
                Log.Error(error, "Proxy.messageHandle_MessageReceived");
            }
        }

        [ComVisible(false)]
        void SendAction(string action, string message)
        {
            try
            {
                if (listener != null)
                {
                    Log.Information(message, "Proxy.SendAction");
                    listener.SendAction(action, message);
                }
                if (SendActionCallback != null)
                {
                    Log.Information(message, "Proxy.SendAction");
                    SendActionCallback(action, message);
                }
                if (OnSendAction != null)
                {
                    Log.Information(message, "Proxy.SendAction");
                    String[] args = new String[] { action, message };
                    OnSendAction(args,null);
                }
            }
            catch (Exception error)
            {
                Log.Error(error, "SendAction");
            }
        }
        
        private void PollingActions()
        {
            try
            {
                AISrequest request = null;
                // Loops until Dequeue returns null, so an empty queue ends the loop at once.
                // SendAction catches its own errors. An exception from Dequeue or ToXmlString ends
                // the drain and leaves the rest queued.
                do
                {
                    Log.Information("Proxy.PollingActions" + queueActions.Count.ToString(), "Proxy.PollingActions");
                    request = queueActions.Dequeue();
                    if (request != null)
                    {
                        SendAction(request.Action, request.ToXmlString());
                    }
                }
                while (request != null);
            }
            catch (Exception error)
            {
                Log.Error(error, "Proxy.PollingActions");
            }
        }
    }
}
