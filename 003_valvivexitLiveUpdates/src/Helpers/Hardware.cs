/*
 * Derives a machine identifier from WMI hardware properties. Identifier joins the base board and
 * disk drive strings and hashes them to dashed hex MD5 text. It then hashes that text again into a
 * GUID, so identical readings give an identical GUID. The private Identifier overloads differ in
 * how they choose WMI instances and properties, and the CPU, BIOS, video and MAC readers build on
 * them.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

namespace valvivex.it.LiveUpdates.Helpers
{
    public static class Hardware
    {
        /// <summary>
        /// Only base board and disk values feed the hash, and the GUID prints in the default
        /// 36-character hyphenated form.
        /// </summary>
        public static string Identifier()
        {
            return (CreateDeterministicGuid(GetHash(
               string.Format("BASE >> {0}\nDISK >> {1}", Hardware.BaseId(), Hardware.DiskId()))).ToString());
        }

        //Return a guid based on the inputted string
        public static Guid CreateDeterministicGuid(string s)
        {
            // MD5 yields exactly the 16 bytes the Guid constructor needs. That constructor reads
            // the first three fields little-endian, so the GUID text does not list the digest
            // bytes in order.
            var inBytes = Encoding.Default.GetBytes(s);
            var outBytes = new MD5CryptoServiceProvider().ComputeHash(inBytes);
            return new Guid(outBytes);
        }

        public static string GetHash(string s)
        {
            // ASCIIEncoding maps non-ASCII characters to '?', so WMI text that differs only in
            // such characters hashes the same.
            var bytes = new ASCIIEncoding().GetBytes(s);
            var x = new MD5CryptoServiceProvider();
            bytes = x.ComputeHash(bytes);
            return GetHexString(bytes);
        }

        /// <summary>
        /// Emits two uppercase hex digits per byte, high nibble first, and a hyphen after every
        /// second byte except the last. For example, bytes 1F A0 3C give "1FA0-3C", and a 16-byte
        /// digest gives 39 characters.
        /// </summary>
        private static string GetHexString(IList<byte> bt)
        {
            string s = string.Empty;
            for (var i = 0; i < bt.Count; i++)
            {
                byte b = bt[i];
                var n1 = b & 15;
                var n2 = b >> 4 & 15;
                if (n2 > 9)
                {
                    s += ((char)(n2 - 10 + 0x41)).ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    s += n2.ToString(CultureInfo.InvariantCulture);
                }

                if (n1 > 9)
                {
                    s += ((char)(n1 - 10 + 0x41)).ToString(CultureInfo.InvariantCulture);
                }

                else
                {
                    s += n1.ToString(CultureInfo.InvariantCulture);
                }

                if ((i + 1) != bt.Count && (i + 1) % 2 == 0)
                {
                    s += "-";
                }
            }
            return s;
        }

        /// <summary>
        /// Returns the property of the first instance whose flag property reads "True" and whose
        /// property converts without throwing, or "" if there is none. An exception from reading
        /// the flag itself reaches the caller.
        /// </summary>
        private static string Identifier(string wmiClass, string wmiProperty, string wmiMustBeTrue)
        {
            string result = "";
            var mc = new System.Management.ManagementClass(wmiClass);

            foreach (var o in mc.GetInstances())
            {
                if (o[wmiMustBeTrue].ToString() == "True")
                {
                    if (result == "")
                    {
                        try
                        {
                            result = o[wmiProperty].ToString();
                            break;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Only the first instance is read unless its indexer throws. A null value returns null
        /// rather than "", and a class with no instances returns "".
        /// </summary>
        private static string Identifier(string wmiClass, string wmiProperty)
        {
            string result = "";
            var mc = new System.Management.ManagementClass(wmiClass);
            foreach (var o in mc.GetInstances())
            {
                if (result == "")
                {
                    try
                    {
                        result = o[wmiProperty]?.ToString();
                        break;
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// For each property in turn, appends the value from the first instance that reads without
        /// throwing, with no separator. Manufacturer "M", Name "N" and SerialNumber "S" give "MNS",
        /// and null values add nothing.
        /// </summary>
        private static string Identifier(string wmiClass, string[] wmiProperties)
        {
            var result = "";
            var mc = new System.Management.ManagementClass(wmiClass);
            var moc = mc.GetInstances();
            foreach (var wmiProperty in wmiProperties)
            {
                string tmpResult = "";
                foreach (var o in moc)
                {
                    if (tmpResult == "")
                    {
                        try
                        {
                            tmpResult = o[wmiProperty]?.ToString();
                            result += tmpResult;
                            break;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return result;
        }

        private static string CpuId()
        {
            //Uses first CPU identifier available in order of preference
            string result = Identifier("Win32_Processor", "ProcessorId");
            if (result != "") return result;
            result = Identifier("Win32_Processor", "Name");
            if (result == "")
            {
                //If no Name, use Manufacturer
                result = Identifier("Win32_Processor", "Manufacturer");
            }
            // Reached only when ProcessorId was empty, so the clock speed is appended to Name or
            // Manufacturer alone.
            result += Identifier("Win32_Processor", "MaxClockSpeed");
            return result;
        }

        private static string BiosId()
        {
            var wmiProperties = new[] { "Manufacturer", "SerialNumber", "Version" };
            return Identifier("Win32_BIOS", wmiProperties);
        }

        private static string DiskId()
        {
            var wmiProperties = new[] { "Model", "Manufacturer", "SerialNumber", "DeviceID", "TotalHeads" };
            return Identifier("Win32_DiskDrive", wmiProperties); ;
        }

        private static string BaseId()
        {
            var wmiProperties = new[] { "Manufacturer", "Name", "SerialNumber" };
            return Identifier("Win32_BaseBoard", wmiProperties);
        }

        private static string VideoId()
        {
            return (Identifier("Win32_VideoController", "DriverVersion")
                    + Identifier("Win32_VideoController", "Name"));
        }

        private static string MacId()
        {
            return Identifier("Win32_NetworkAdapterConfiguration",
                "MACAddress", "IPEnabled");
        }
    }

}
