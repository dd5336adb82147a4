/*
 * Carries a lock flag with its cause, and reports whether a fixed local-machine registry key holds
 * a Server value that is neither empty nor "0".
 */
using Microsoft.Win32;

namespace valvivex.Integra.Model.Settings
{
    public class EnvironmentApp
    {
        public bool Locked { get; set; }

        public string LockCause { get; set; }

        /// <summary>
        /// These are static, so the registry is read at most once per application domain and every
        /// instance shares the cached answer.
        /// </summary>
        private static bool _evaluatedMdrEnvironment;
        private static bool _isMdr;
        public bool IsMdr
        {
            get
            {
                if (!_evaluatedMdrEnvironment)
                {
                    string mdrServer = string.Empty;
                    // Any exception here is swallowed, which leaves the server text empty and
                    // makes IsMdr false.
                    try
                    {
                        RegistryKey k = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Melredex\Intermed");
                        if (k != null && k.GetValue("Server") != null)
                        {
                            mdrServer = k.GetValue("Server").ToString();
                        }
                    }
                    catch
                    {
                    }
                    _evaluatedMdrEnvironment = true;
                    _isMdr = mdrServer != string.Empty && mdrServer != "0";
                }
                return _isMdr;
            }
        }
    }
}
