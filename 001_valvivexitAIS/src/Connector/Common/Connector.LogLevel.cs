namespace valvivex.it.AIS.Connector.Common
{
    /// <summary>
    /// Livello di LOG
    /// </summary>
    internal enum LogLevels
    {
        /// <summary>
        /// DISABLED comes first, so it is also default(LogLevels).
        /// </summary>
        DISABLED,
        ERROR,
        INFORMATION
    }
}
