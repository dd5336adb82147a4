using System;
using valvivex.it.LiveUpdates.Helpers;

namespace valvivex.Logging
{
    /// <summary>
    /// The components' log, written through the LiveUpdates LoggerHelper (the trace listeners the
    /// host configures).
    /// </summary>
    public class Log
    {
        public static Log Current { get; } = new Log();

        public void Debug(string message)
        {
            LoggerHelper.Logger(message);
        }

        /// <summary>
        /// The tags name the component that logs, before the message.
        /// </summary>
        public void Error(Exception ex, string message, string[] tags)
        {
            LoggerHelper.Logger("[" + string.Join(", ", tags) + "] " + message);
            LoggerHelper.Logger(ex);
        }
    }
}
