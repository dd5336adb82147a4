/*
 * Runs one update session driven by the command-line arguments. LiveUpdate takes a three-character
 * product code from the first argument and may start a BackgroundWorker that shows a splash
 * screen. It then hands each argument to a Studio manager as an agreement, a login or an update
 * check. The message field is written under messageLock by LiveUpdate and by the manager's
 * CheckCompleted handler, and the worker's loop copies it into the splash screen. The worker loop
 * only exits when the worker is cancelled, which LiveUpdate does in its finally block.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using static StudioLiveUpdate.Studio;
using System.Threading;
using System.Runtime.InteropServices;

namespace StudioLiveUpdate
{
    public class Function
    {
        private readonly AutoResetEvent autoResetEvent = new AutoResetEvent(false);
        private readonly object messageLock = new object();
        
        /// <summary>
        /// Stays null until first set, and the worker loop ignores null, so until then the splash
        /// keeps its initial text.
        /// </summary>
        private string message;
        /// <summary>
        /// Set by LiveUpdate before the worker starts, because backWorker_DoWork reads it to build
        /// the splash screen.
        /// </summary>
        private string productCode = "";
        private BackgroundWorker bgw;
        private SplashScreen splashScreen;

        /// <summary>
        /// Win32 call from wininet used by IsConnected; only its boolean result is used.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetGetConnectedState(out int lpdwFlags, int dwReserved);

        /// <summary>
        /// Creates and shows the splash screen on the worker's own thread, then spins until
        /// cancellation is requested. Each pass copies message in when it differs, and
        /// Application.DoEvents processes that thread's pending window messages so the splash
        /// repaints.
        /// </summary>
        void backWorker_DoWork(object sender, DoWorkEventArgs e) 
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            splashScreen = new SplashScreen(productCode);
            splashScreen.Message = "Configurazione";
            splashScreen.Show();

            while (!worker.CancellationPending)
            {
                if (splashScreen.Message != message && message != null)
                {
                    splashScreen.Message = message;
                }

                Application.DoEvents();
            }
        }

        void backWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            
        }

        /// <summary>
        /// Returns the API's result and ignores the flags it reports; any exception, for example
        /// when the DLL cannot be loaded, gives false.
        /// </summary>
        public bool IsConnected()
        {
            try
            {
                int dStatus;
                return InternetGetConnectedState(out dStatus, 0);
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        /// <summary>
        /// When a check reports the status "ToUpdate", sets a marker message that the worker loop
        /// passes to the splash screen like any other text.
        /// </summary>
        private void Manager_CheckCompleted(object sender, UpdateEventArgs e)
        {
            // 28/07/2020 BUG 306024
            if (e.UpdateStatus == "ToUpdate")
            {
                lock (messageLock)
                {
                    message = "%%HIDEME%%";
                }
            }
        }

        /// <summary>
        /// The comparison is case-sensitive, so only these two exact upper-case codes get a splash
        /// screen.
        /// </summary>
        private bool UseSplashScreen(string product)
        {
            return (product == "PRO" || product == "INF");
        }

        /// <summary>
        /// Returns true when every argument is handled without an exception; otherwise it shows the
        /// exception text in a message box and returns false.
        /// </summary>
        public bool LiveUpdate(string[] args) 
        {
            bool response = false;

            // Il primo parametro viene utilizzato per il codice prodotto 
            productCode = args[0].ToString();
            // Keeps the three characters after the first colon, so "-C:PRO,x" gives "PRO". With no
            // colon IndexOf returns -1, and the first three characters are taken instead.
            productCode = productCode.Substring(productCode.IndexOf(":") + 1, 3);

            // A lowercase "l" as the second character of the first argument suppresses the splash;
            // the non-short-circuit & evaluates both sides.
            if (UseSplashScreen(productCode) & args[0].Substring(1, 1) != "l") 
            {
                bgw = new BackgroundWorker();
                bgw.WorkerReportsProgress = true;
                bgw.WorkerSupportsCancellation = true;
                bgw.DoWork += new DoWorkEventHandler(backWorker_DoWork);
                bgw.ProgressChanged += new ProgressChangedEventHandler(backWorker_ProgressChanged);
                bgw.RunWorkerAsync();
            }

            // Dal secondo parametro in poi vengono gestite le chiamate ai singoli componenti
            try 
            {
                AISUser user = null;
                Studio manager = new Studio();
                // Attached before any call so that every check can update the message; it is
                // detached after the loop.
                manager.CheckCompleted += new EventHandler<UpdateEventArgs>(Manager_CheckCompleted);
                string[] parameters = new string[] { };
                // An argument with a colon replaces parameters with its comma-separated text after
                // the first colon, and switches are matched through ToUpper. "-A" needs two or
                // three items: a version, then the value passed first, then an optional bool that
                // defaults to true, so "-A:1.2,X" calls Agreement("X", 1.2, true). An argument
                // without a colon keeps the previous parameters but matches no switch.
                foreach (string arg in args) 
                {
                    // La chiamata all'LiveUpdate Server avviene con i parametri passati come argomento
                    if (arg.Contains(":"))
                        parameters = arg.Substring(arg.IndexOf(":") + 1).Trim().Split(',');

                    // Encoding Agreement
                    if ((arg.ToUpper().Contains("-A:")) && ((parameters.Length == 2) || (parameters.Length == 3)))
                        manager.Agreement(parameters[1].Trim(), new Version(parameters[0].Trim()), (parameters.Length == 3 ? Convert.ToBoolean(parameters[2]) : true));
                    
                    // Login
                    else if (arg.ToUpper().Contains("-L:"))
                        manager.Login(parameters[0].Trim(), (parameters.Length == 2 ? parameters[1].Trim() : string.Empty));
                    
                    // Update
                    else if (arg.ToUpper().Contains("-C:"))
                        if (parameters.Length == 1)
                            manager.CheckUpdate(parameters[0].Trim().ToUpper(), null, ref user);
                        else 
                        {
                            // The first parameter is the component code; the rest are passed on,
                            // and a "|" list is tried item by item in its own slot.
                            string[] args_array = new string[parameters.Length-1];
                            string[] parameterMulti = null;
                            // Index in args_array of the piped parameter; args_array is shifted by
                            // one because parameters[0] holds the component code.
                            int multiSlot = 0;
                            for (int i = 1; i < parameters.Length; i++)
                            {
                                if (parameters[i].Contains("|"))
                                {
                                    parameterMulti = parameters[i].Split('|');
                                    multiSlot = i - 1;
                                }
                                else
                                    args_array[i - 1] = parameters[i];
                            }

                            // Tries each piped item in turn: "-C:ABC,x,a|b" tries [x, a] and then
                            // [x, b]. It stops at the first CheckUpdate that returns true, or once
                            // GetTimeElapsed() exceeds 2.
                            if (parameterMulti != null)
                            {
                                for (int j = 0; j < parameterMulti.Length; j++)
                                {
                                    args_array[multiSlot] = parameterMulti[j];
                                    
                                    lock (messageLock)
                                    {
                                        // Shows the item currently being tried on the splash
                                        // screen.
                                        message = args_array[multiSlot];
                                    }

                                    // user is passed by ref to every call, so a user that one
                                    // check sets carries into later checks.
                                    if ((manager.CheckUpdate(parameters[0].Trim().ToUpper(), args_array, ref user)) || (manager.GetTimeElapsed() > 2))
                                        break;
                                }
                            }
                            else
                                manager.CheckUpdate(parameters[0].Trim().ToUpper(), args_array, ref user);
                        }
                    
                    // Stops handling the remaining arguments once the elapsed value exceeds 2,
                    // whatever the current argument did.
                    if (manager.GetTimeElapsed() > 2)
                        break;
                }
                // A new delegate instance removes the earlier one because delegate equality
                // compares target and method.
                manager.CheckCompleted -= new EventHandler<UpdateEventArgs>(Manager_CheckCompleted);
                manager = null;
                response = true;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
                response = false;
            }
            finally
            {
                // Ends the splash screen's loop.
                if (bgw != null)
                    if (bgw.WorkerSupportsCancellation)
                        bgw.CancelAsync();
            }
            return response;
        }
    }
}
