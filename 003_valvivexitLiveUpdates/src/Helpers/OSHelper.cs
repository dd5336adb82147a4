/*
 * Fills the OperatingSystem property of check and notification requests with the running Windows
 * system's name and version. Both SetOSInformation overloads build the same OS object, ignore a
 * null target and swallow any failure, which leaves the property unchanged. GetFriendlyName tries
 * WMI first, then Environment.OSVersion, then a fixed fallback.
 */
using valvivex.it.LiveUpdates.Model;
using System;
using System.Management;

namespace valvivex.it.LiveUpdates.Helpers
{
    public static class OSHelper
    {
        public static void SetOSInformation(this ICheck productFeatures)
        {
            try
            {
                if (productFeatures != null)
                {
                    valvivex.it.LiveUpdates.Model.OS os = new OS
                    {
                        Type = GetFriendlyName(),
                        Version = GetVersion()
                    };
                    productFeatures.OperatingSystem = os;
                }

            }
            catch
            {
            }
        }

        public static void SetOSInformation(this INotificationRequest productFeatures)
        {
            try
            {
                if (productFeatures != null)
                {
                    valvivex.it.LiveUpdates.Model.OS os = new OS
                    {
                        Type = GetFriendlyName(),
                        Version = GetVersion()
                    };
                    productFeatures.OperatingSystem = os;
                }

            }
            catch (Exception)
            {
            }
        }

        private static string GetFriendlyName()
        {
            string OSName = "";
            try
            {
                // Only the first Win32_OperatingSystem row is read. A null Caption throws inside
                // the try and falls through to the next source.
                using (System.Management.ManagementObjectSearcher searcher = new System.Management.ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem"))
                using (System.Management.ManagementObjectCollection results = searcher.Get())
                {
                    foreach (System.Management.ManagementObject x in results)
                    {
                        OSName = x["Caption"].ToString();
                        OSName = OSName.Trim();
                        break;
                    }
                }
            }
            catch
            {
            }

            if (string.IsNullOrEmpty(OSName))
            {
                try
                {
                    // Environment.OSVersion.ToString() gives text such as "Microsoft Windows NT"
                    // followed by the version numbers.
                    OSName = Environment.OSVersion != null ? Environment.OSVersion.ToString() : "";
                }
                catch
                {
                }
            }
            if (string.IsNullOrEmpty(OSName))
            {
                // This fallback means the Type is never empty.
                OSName = "Unknow";
            }
            return OSName;

        }

        /// <summary>
        /// Returns the major.minor.build.revision text of Environment.OSVersion.Version, or "" if
        /// reading it throws.
        /// </summary>
        private static string GetVersion()
        {
            string version = "";
            try
            {
                version = Environment.OSVersion.Version.ToString();
            }
            catch
            {
            }
            return version;
        }
    }
}
