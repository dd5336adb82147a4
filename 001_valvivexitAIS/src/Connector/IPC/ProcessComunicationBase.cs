/*
 * Base for inter-process channels. A subclass implements Connect and Send, calls Start with the
 * queue given to Connect, and passes each incoming request to PostProcess. PostProcess enqueues
 * the request and restarts a one-shot timer. As a result, StatusChanged fires only after
 * Context.PostProcessTimeOut milliseconds pass with no new request, and only if the queue is not
 * empty at that point. Stop halts the timer and clears the protected awake flag, which subclasses
 * can test.
 */
using System;
using valvivex.it.AIS.Connector.Common;
using valvivex.it.AIS.Connector.Model;
using valvivex.it.AIS.Connector.IPC;
using System.Timers;

namespace valvivex.it.AIS.Connector.IPC
{
    public abstract class ProcessComunicationBase: IProcessComunicationServer, IDisposable, IProcessComunicationClient
    {
        AISRequestQueue _requestQueue;
        /// <summary>
        /// One-shot timer that acts as a quiet-period debounce for StatusChanged.
        /// </summary>
        Timer _timeOutPostProcess;
        protected bool awake = true;
        
        #region Constructors
        protected ProcessComunicationBase() {  }
        public abstract void Connect(AISRequestQueue store);
        #endregion

        #region Public
        public event ProcessStatusChanged StatusChanged;
        public abstract bool Send(string message);
        public abstract bool Send(string message, string sessionId);
        
        /// <summary>
        /// Arrestai il canale di comunicazione, abort().
        /// </summary>
        public virtual void Stop() {
            if (_timeOutPostProcess != null) {
                _timeOutPostProcess.Stop(); 
            }
            awake = false;  
        }
        #endregion

        #region private 
        private void _timeOutPostProcess_Elapsed(object sender, ElapsedEventArgs e) {
            // Runs on a timer thread. It signals only if requests are still waiting and a handler
            // is subscribed. If the queue was drained before the timeout, nothing is raised.
            if (_requestQueue.Count > 0 && StatusChanged != null) {
                StatusChanged(); 
            } 
        }
        #endregion
        
        #region Protected
        /// <summary>
        /// Inizializza il couter e l'handler @PostProcess
        /// Registra la coda @AISRequestQueue  in ingresso
        /// </summary>
        /// <param name="store"></param>
        protected void Start(AISRequestQueue store) {
            _requestQueue = store;
            _timeOutPostProcess = new Timer(Context.PostProcessTimeOut);
            // With AutoReset false there is one Elapsed per restart. With Enabled false nothing
            // fires until the first PostProcess.
            _timeOutPostProcess.AutoReset = false;
            _timeOutPostProcess.Enabled = false;
            _timeOutPostProcess.Elapsed += new ElapsedEventHandler(_timeOutPostProcess_Elapsed);
        }
        /// <summary>
        /// Accoda i messaggi in ingresso alla coda @AISRequestQueue.
        /// Presenta un timeout per invocare @StatusChanged in caso di inattività.
        /// </summary>
        /// <param name="message"></param>
        protected void PostProcess(AISrequest message) {
            try
            {
               // If Start has not run, the null queue throws here. The error is only logged.
               Log.Information("PostProcess  - " + _requestQueue.Count.ToString(), "ProcessComunicationBase.PostProcess-Accoda");
                _requestQueue.Enqueue(message);

                Log.Information("PostProcess  - " + _requestQueue.Count.ToString(), "ProcessComunicationBase.PostProcess-Accodato");

                // Stopping and then starting resets the countdown. Example: with a 500 ms timeout
                // and requests 200 ms apart, StatusChanged fires once, 500 ms after the last
                // request.
                _timeOutPostProcess.Stop();
                _timeOutPostProcess.Start();
            }
            catch (Exception error)
            {
                Log.Error(error,"PostProcess");
            }
        }
        #endregion

        #region IDisposable Membri di
        public void Dispose()
        {
            // The timer is stopped before the queue and timer references are dropped.
            Stop();
            _requestQueue = null;
            _timeOutPostProcess = null;
        }
        #endregion
        
    }
}
