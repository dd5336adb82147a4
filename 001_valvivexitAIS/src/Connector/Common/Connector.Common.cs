/*
 * Holds the connector's process-wide settings and its logging. Config reads an XML file that sits
 * beside the executing assembly into the static Context fields. Reading Context.LogLevel or
 * Context.Services triggers that load lazily, until one load has run to completion. Context also
 * picks and caches the single inter-process channel object, choosing it from an explicit channel
 * name, a registry check or the host executable's name. Log writes each entry as its own file in a
 * trace folder, gated by the configured level and by a cap on the folder's total size; Information
 * and Error swallow every failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;
using System.Xml.Linq;
using System.Collections.Specialized;
using System.Threading;
using valvivex.it.AIS.Connector.IPC;
using valvivex.it.AIS.Connector.COM;
using System.Diagnostics;
using System.Security;
using valvivex.it.AIS.Connector.IPC.WindowMessage;
using valvivex.it.AIS.Connector.Model;
using valvivex.it.AIS.Connector.IPC.NamedPipe;
using valvivex.it.AIS.Connector.IPC.FileSystem;

namespace valvivex.it.AIS.Connector.Common
{
    /// <summary>
    /// Classe di lettura della configurazione all'uso del modulo
    /// </summary>
    static class Config
    {
        /// <summary>
        /// Lettura della configurazione all'uso del modulo
        /// </summary>
        internal static void LoadConfig()
        {
            // Any exception is swallowed here, for example from malformed XML or from an endpoint
            // element missing its name or address attribute. loadconfig then stays false, so the
            // next lazy read retries, and values assigned before the failure remain in place.
            try
            {
                #region Read File Config
                string configFile = "valvivex.it.AIS.Connector.config";
                // The file is looked up beside this assembly's own location, not in the working
                // directory or beside the host executable.
                string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), configFile);
                // With no file, every setting keeps its default and Services stays null, yet the
                // load is still marked as done below.
                if (File.Exists(path))
                {
                    XElement xelement1 = XElement.Load(path);

                    #region Log
                    // Only the first Level attribute found on any Log element counts. Unrecognised
                    // text falls back to DISABLED through LogLevelsConverter.
                    XAttribute attribute1 = xelement1.Descendants("Log").Attributes("Level").FirstOrDefault();
                    if (attribute1 != null)
                    {
                        Context.LogLevel = Log.LogLevelsConverter(attribute1.Value);
                    }
                    attribute1 = xelement1.Descendants("Log").Attributes("MaxSize").FirstOrDefault();
                    if (attribute1 != null)
                    {
                        long size = 0;
                        // Non-numeric, zero or negative sizes are ignored, keeping the 100 KB
                        // default. The value is in kilobytes, and WriteLog multiplies it by 1024.
                        if (long.TryParse(attribute1.Value, out size) && size > 0)
                        {
                            Context.LogSizeKb = size;
                        }
                    }
                    #endregion
                    #region Services
                    StringDictionary dict = new StringDictionary();
                    IEnumerable<XElement> element1 = xelement1.Descendants("Services");
                    if (element1 != null)
                    {
                        // Endpoints are collected from every Services element, and a repeated name
                        // keeps the address read last. StringDictionary keys are case-insensitive,
                        // so names that differ only in case also collide.
                        foreach (XElement element2 in element1.Descendants("endpoint"))
                        {
                            if (dict.ContainsKey(element2.Attribute("name").Value))
                            {
                                dict[element2.Attribute("name").Value] = element2.Attribute("address").Value;
                            }
                            else
                            {
                                dict.Add(element2.Attribute("name").Value, element2.Attribute("address").Value);
                            }
                        }
                    }
                    Context.Services = dict;
                    #endregion

                    #region LogPath

                    // Versione 1_3_0
                    attribute1 = xelement1.Descendants("Log").Attributes("Path").FirstOrDefault();
                    if (attribute1 != null)
                    {
                        // An empty Path attribute is accepted here; WriteLog treats a null or
                        // empty path as a request for its default trace folder.
                        Context.LogPath = attribute1.Value;
                    }
                    #endregion

                    #region TimeOut
                    attribute1 = xelement1.Descendants("Timeout").Attributes("Send").FirstOrDefault();
                    if (attribute1 != null)
                    {
                        int time = 0;
                        // Only a positive integer replaces the default. SendTimeOut later reaches
                        // NamedPipeClientStream.Connect as milliseconds.
                        if (int.TryParse(attribute1.Value, out time) && time > 0)
                        {
                            Context.SendTimeOut = time;
                        }
                    }

                    attribute1 = xelement1.Descendants("Timeout").Attributes("PostProcess").FirstOrDefault();
                    if (attribute1 != null)
                    {
                        int time = 0;
                        if (int.TryParse(attribute1.Value, out time) && time > 0)
                        {
                            Context.PostProcessTimeOut = time;
                        }
                    }
                    #endregion

                    // Versione 1_3_0
                    attribute1 = xelement1.Descendants("Log").Attributes("MaxSize").FirstOrDefault();
                    if (attribute1 != null)
                    {
                        long size = 0;
                        if (long.TryParse(attribute1.Value, out size) && size > 0)
                        {
                            Context.LogSizeKb = size;
                        }
                    }
                }
                // Set only once the whole block has run without throwing, and also when the file
                // was absent.
                Context.loadconfig = true;
                #endregion
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Classe che contiene il contesto del Connector
    /// </summary>
    public static class Context
    {
        /// <summary>
        /// Base pipe name. It is the shared endpoint that clients reach when sending without a
        /// session, and the prefix of per-instance pipes (endpoint plus UniqueName).
        /// </summary>
        public static readonly string endpoint = "valvivex.it.AIS.connector";
        internal static readonly string QueueChanged = endpoint + ".QUEUE_CHANGED";
        internal static int SendTimeOut = 3000;
        internal static int PostProcessTimeOut = 3200;
        internal static bool loadconfig = false;
        private static long logSize = 100; //kb
        internal static long LogSizeKb
        {
            get
            {
                return logSize;
            }
            set
            {
                logSize = value;
            }
        }

        /// <summary>
        /// Logging stays off until the configuration sets a level.
        /// </summary>
        private static LogLevels loglevel = LogLevels.DISABLED;
        internal static LogLevels LogLevel
        {
            get
            {
                // The first read of the level performs the configuration load, so the first
                // logging call is enough to pull in the config file.
                if (!loadconfig)
                {
                    Config.LoadConfig();
                }
                return loglevel;
            }
            set
            {
                loglevel = value;
            }
        }

        internal static string Session = "";
        /// <summary>
        /// Keeps an explicit channel name between calls, until a channel object has been cached.
        /// </summary>
        internal static string Channel = "";

        /// <summary>
        /// Cached channel object: the first resolution decides the channel for the rest of the
        /// process.
        /// </summary>
        private static ProcessComunicationBase ipc = null;
        /// <summary>
        /// Once a channel is cached, later calls return it and ignore their channel argument. An
        /// explicit "FileSystem" or "NamedPipe", passed now or stored earlier in Channel, decides
        /// first. Example: ResolveProcessComunication("Other") stores "Other" in Channel, matches
        /// neither case, and falls through to the registry check and the host-name test.
        /// </summary>
        internal static ProcessComunicationBase ResolveProcessComunication(string channel = "")
        {
            if (ipc != null)
            {
                 return ipc;
            }
            if (!string.IsNullOrEmpty(channel))
            {
                Channel = channel;
            }
            if (!string.IsNullOrEmpty(Channel))
            {
                switch (Channel)
                {
                    case  "FileSystem":
                        ipc = new FileSystemProcessComunication();
                        return ipc;
                    case "NamedPipe":
                        ipc = new NamedPipeProcessComunication();
                        return ipc;
                }
            }
            if (!IsMdr)
            {
                try
                {
                    // Case-sensitive comparison of the host executable's module name. Only that
                    // single host gets the file-system channel; every other host gets named pipes.
                    if (String.Compare(Assembly.GetEntryAssembly().ManifestModule.Name, "Drarefen.Mdr2009.Client.exe", false) == 0)
                    {
                        ipc = new FileSystemProcessComunication();
                    }
                    else
                    {
                        ipc = new NamedPipeProcessComunication();
                    }
                }
                catch(Exception)
                {
                    // Any failure here falls back to named pipes, for example when there is no
                    // entry assembly because the code was loaded from unmanaged code.
                    ipc = new NamedPipeProcessComunication();
                }
            }
            else
            {
                // The channel type comes from a separate assembly, loaded at run time from this
                // assembly's folder. If the file or the type is missing, the exception propagates
                // to the caller and nothing is cached.
                ipc = (ProcessComunicationBase)Activator.CreateInstance(GetMdRAssembly().GetType("valvivex.it.AIS.Connector.MdR.VirtualChannelProcessComunication"));
            }
            return ipc;
        }


        public static bool Locked { get; set; }

        public static string LockCause { get; set; }

        private static Assembly GetMdRAssembly()
        {
            return Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "valvivex.it.AIS.Connector.MdR.dll"));
        }

        private static bool _isMdr = false;
        /// <summary>
        /// The value is read from the registry on every access, not cached. The result is true only
        /// when the value exists and its text is neither empty nor "0"; a missing key, a missing
        /// value or a registry error yields false.
        /// </summary>
        public static bool IsMdr
        {
             get
            {
                var regK = "SOFTWARE\\Melredex\\Intermed";
                var regV = "Server";
                var ret = string.Empty;
                try
                {
                    var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(regK, false);
                    if (key != null)
                    {
                        if(key.GetValue(regV) != null){
                            ret = key.GetValue(regV).ToString();    
                        }                        
                        key.Close();
                    }
                }
                catch {}

                _isMdr = ret != string.Empty && ret != "0";
                return _isMdr;
             }
        }

        /// <summary>
        /// Suffix for this instance's pipe name. NamedPipeProcessComunication.Connect upper-cases
        /// it, so it must be set before Connect runs.
        /// </summary>
        public static string UniqueName { get; set; }

        internal static string LogPath { get; set; }

        private static StringDictionary _services = null;
        public static StringDictionary Services
        {
            get
            {
                // Like LogLevel, the first read loads the configuration. The result is null when
                // no file was found, and an empty dictionary when the file lists no endpoints.
                if (!loadconfig)
                {
                    Config.LoadConfig();
                }
                return _services;
            }
            set
            {
                _services = value;
            }
        }
    }

    /// <summary>
    /// Classe di gestine del Log
    /// </summary>
    public static class Log
    {
        private static StreamWriter logWriter = null;
        internal static bool IsConfig = false;
        private static ReaderWriterLockSlim _readWriteLock = new ReaderWriterLockSlim();

        internal static void Flush()
        {
            if (logWriter != null)
            {
                logWriter.Flush();
                logWriter.Close();
                logWriter.Dispose();
                logWriter = null;
            }
        }

        /// <summary>
        /// Lettura del livello di log da utilizzare
        /// </summary>
        /// <param name="value">Stringa contenente il livello di log da utilizzare</param>
        internal static LogLevels LogLevelsConverter(string value)
        {
            // Matching is exact and case-sensitive. "INFORMATION" enables everything, but
            // "information" or any unknown text gives DISABLED.
            switch (value)
            {
                case "DISABLED":
                    return LogLevels.DISABLED;
                case "ERROR":
                    return LogLevels.ERROR;
                case "INFORMATION":
                    return LogLevels.INFORMATION;
                default:
                    return LogLevels.DISABLED;
            }
        }

        /// <summary>
        /// Informazioni da inserire all'interno del log
        /// </summary>
        /// <param name="message"></param>
        /// <param name="operation"></param>
        public static void Information(string message, string operation)
        {
            try
            {
                // Only the INFORMATION level writes these entries, and the message reaches
                // WriteLog unchanged.
                if (Context.LogLevel == LogLevels.INFORMATION)
                {
                    WriteLog(message, operation);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Errori da inserire all'interno del log
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="operation"></param>
        public static void Error(Exception ex, string operation)
        {
            try
            {
                // Both ERROR and INFORMATION record errors, which makes INFORMATION the most
                // verbose of the three levels.
                if (Context.LogLevel == LogLevels.ERROR || Context.LogLevel == LogLevels.INFORMATION)
                {
                    // Builds one block holding the exception's type, message, source and stack
                    // trace. Only the source and stack of the first inner exception are added;
                    // deeper inner exceptions are not written.
                    StringBuilder sb = new StringBuilder();
                    sb.AppendLine("==================================================================================");
                    sb.AppendLine("DateTime: '" + DateTime.Now.ToString() + "'");
                    sb.AppendLine("Exception: '" + ex.GetType().Name + "'");
                    sb.AppendLine("Message: '" + ex.Message + "'");
                    sb.AppendLine("Source: '" + ex.Source + "'");
                    sb.AppendLine("Stack Trace: ");
                    sb.AppendLine(ex.StackTrace);
                    if (ex.InnerException != null)
                    {
                        sb.AppendLine("Inner Exception: ");
                        sb.AppendLine("=====Source: '" + ex.InnerException.Source + "'");
                        sb.AppendLine("=====Stack Trace: ");
                        sb.AppendLine("=====" + ex.InnerException.StackTrace);
                    }
                    sb.AppendLine("==================================================================================");
                    // The "ERROR" type is prefixed to the operation in the file name. Example:
                    // operation "GetMessage" gives a file starting "ERRORGetMessage-".
                    WriteLog(sb.ToString(), operation, "ERROR");
                }
            }
            catch
            {
            }
        }

        static int counter = 0;
        private static void WriteLog(string message, string operation, string type = "")
        {
            try
            {
                string folder = Context.LogPath;
                if (string.IsNullOrEmpty(folder))
                {
                    // Default folder, under the user's roaming application-data folder; it is
                    // created on first use.
                    folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\VALVIVEX\Connector\Trace\";
                }

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // Entries are dropped, not rotated, once the folder and its subfolders reach the
                // cap. With the default of 100 KB the limit is 102400 bytes, so a folder holding
                // 102400 bytes or more receives no new files.
                if (CalculateFolderSize(folder) >= (Context.LogSizeKb * 1024))
                {
                    return;
                }

                // Each entry is a new file named from type plus operation, the action, the
                // ReferenceID and a millisecond timestamp. For text that is not AISrequest XML,
                // the action and ID parts are empty. A second entry with identical parts in the
                // same millisecond overwrites the first.
                using (StreamWriter sw = new StreamWriter(Path.Combine(folder, string.Format("{0}-{1}-{2}-{3}.log", type + operation, GetAction(message), GetReferenceID(message), DateTime.Now.ToString("yyyy_MM_ddTHH_mm_ss_fffZ", System.Globalization.CultureInfo.InvariantCulture)))))
                {
                    sw.WriteLine("+++ " + operation + " +++\r\n" + message);
                }               
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Recupero dell'azione all'interno del messaggio
        /// </summary>
        /// <param name="message"></param>
        private static string GetAction(string message)
        {
            string action = "";
            try
            {
                // Tries to parse the logged text as an AISrequest. Any failure, including plain
                // non-XML text, yields an empty string; GetReferenceID below follows the same
                // rule.
                action = AISrequest.CreateFromXml<AISrequest>(message).Action;
            }
            catch (Exception)
            {
            }
            return action;
        }

        /// <summary>
        /// Recupero del ReferenceID all'interno del messaggio
        /// </summary>
        /// <param name="message"></param>
        private static string GetReferenceID(string message)
        {
            string referenceId = "";
            try
            {
                referenceId = AISrequest.CreateFromXml<AISrequest>(message).ReferenceID;
            }
            catch (Exception)
            {
            }
            return referenceId;
        }

        /// <summary>
        /// Calcolo della grandezza del log all'interno del filesystem
        /// </summary>
        /// <param name="folder"></param>
        private static float CalculateFolderSize(string folder)
        {
            // The total is in bytes, held as a float, and includes all nested subfolders through
            // recursion.
            float folderSize = 0.0f;
            try
            {
                if (!Directory.Exists(folder))
                {
                    return folderSize;
                }

                try
                {
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        if (File.Exists(file))
                        {
                            FileInfo fileInfo = new FileInfo(file);
                            folderSize += fileInfo.Length;
                        }
                    }

                    foreach (string dir in Directory.GetDirectories(folder))
                    {
                        folderSize += CalculateFolderSize(dir);
                    }
                }
                catch (System.NotSupportedException ex)
                {
                    // When sizing fails, the method reports exactly the cap. WriteLog's >= test
                    // then treats the folder as full and skips writing.
                    folderSize = Context.LogSizeKb * 1024;
                    Console.WriteLine("Unable to calculate folder size: {0}", ex.Message);
                }
            }
            catch (System.UnauthorizedAccessException ex)
            {
                // A subfolder that denies access returns the cap from its own recursive call, and
                // that amount is added to the parent's total.
                folderSize = Context.LogSizeKb * 1024;
                Console.WriteLine("Unable to calculate folder size: {0}", ex.Message);
            }
            return folderSize;
        }
    }
}
