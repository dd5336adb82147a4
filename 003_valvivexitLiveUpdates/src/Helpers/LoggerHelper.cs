/*
 * Writes timestamped messages and formatted exception reports to the trace listeners. The static
 * constructor runs before the first Logger call, so the appSettings file redirection is in place
 * before anything is written. Both Logger overloads flush after each write and swallow any
 * exception, so a logging failure does not reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace valvivex.it.LiveUpdates.Helpers
{
    public static class LoggerHelper
    {
        /// <summary>
        /// Runs once on first use: each TextWriterTraceListener whose name is an appSettings key is
        /// redirected to that path, environment variables expanded, opened for appending; a path that
        /// cannot be opened leaves the listener as configured. Listeners of derived types are skipped
        /// because the type match is exact.
        /// </summary>
        static LoggerHelper()
        {
            // Trace.Listeners is scanned only here, so listeners added later keep their configured
            // writers.
            foreach(var item in Trace.Listeners )
            {
                if(item.GetType() == typeof(TextWriterTraceListener))
                {
                    string path = ConfigurationManager.AppSettings[((TextWriterTraceListener)item).Name];
                    if (!string.IsNullOrEmpty(path))
                    {
                        try
                        {
                            ((TextWriterTraceListener)item).Writer = new StreamWriter(Environment.ExpandEnvironmentVariables(path), true);
                        }
                        catch (Exception)
                        {
                        }

                    }
                        
                }
            }
        }

        public static void Logger(string Message)
        {
            try
            {                 
                // DateTime.Now.ToString() uses local time and the current culture, so the
                // timestamp format depends on machine settings.
                Trace.TraceInformation("[" + DateTime.Now.ToString() + "] - " + Message);
                Trace.Flush();
            }
            catch (Exception)
            {
            }
        }

        public static void Logger(Exception ex)
        {
            try
            {
                // A null ex makes LogException throw, and this catch absorbs it, so nothing is
                // logged.
                Trace.TraceError(LogException(ex));
                Trace.Flush();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Frames the report with rule lines and lists time, type name, message, source and stack
        /// trace. Only one inner level is added, with its source and stack trace but not its type
        /// or message. A null ex throws here.
        /// </summary>
        public static string LogException(Exception ex)
        {

            var Message = new StringBuilder();
            Message.AppendLine("==================================================================================");
            Message.AppendLine("DateTime: '" + DateTime.Now.ToString() + "'");
            Message.AppendLine("Exception: '" + ex.GetType().Name + "'");
            Message.AppendLine("Message: '" + ex.Message + "'");
            Message.AppendLine("Source: '" + ex.Source + "'");
            Message.AppendLine("Stack Trace: ");
            Message.AppendLine(ex.StackTrace);
            if (ex.InnerException != null)
            {
                Message.AppendLine("Inner Exception: ");
                Message.AppendLine("=====Source: '" + ex.InnerException.Source + "'");
                Message.AppendLine("=====Stack Trace: ");
                Message.AppendLine("=====" + ex.InnerException.StackTrace);
            }
            Message.AppendLine("==================================================================================");

            return Message.ToString();
        }
    }
}
