/*
 * Drives the update check and license reporting for one product code. Each public call first needs
 * a device ID kept in the local machine registry, created only when the process runs as
 * administrator. It then resolves the product's IAISProvider to read versions, users and
 * agreements. CheckUpdate sends a Check through UpdatesManager and records the outcome through the
 * provider. Login posts a newer setup agreement with SendLicense and then saves it.
 */
using System;
using System.Security.Principal;
using System.Diagnostics;
using valvivex.it.LiveUpdates;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Net.Sockets;
using System.Net;

namespace StudioLiveUpdate
{
    class Studio
    {
        /// <summary>
        /// Seconds taken by the last manager.Check call on the argument path of CheckUpdate; the
        /// value is left unchanged by the other path.
        /// </summary>
        public double timeElapsed;
        Stopwatch watch = new Stopwatch();
        public class UpdateEventArgs : EventArgs
        {
            public string UpdateStatus { get; set; }
        }
        public event EventHandler<UpdateEventArgs> CheckCompleted;
        
        public double GetTimeElapsed()
        {
            return timeElapsed;
        }
        public void Agreement(string productCode, Version version, bool agree)
        {
            // ResolveProvider throws for an unknown code instead of returning null, so an unknown
            // product fails before agree is looked at. With agree false nothing is stored.
            IAISProvider provider = ResolveProvider(productCode);
            if (provider != null && agree)
            {
                AgreementInfo agreement = new AgreementInfo();
                agreement.AcceptanceDate = DateTime.Now;
                agreement.Version = version;
                provider.SetSetupAgreement(agreement);
            }
            provider = null;
        }

        public void Login(string codice_ut, string productCode)
        {                     
            // Without a device ID (missing, and not creatable without administrator rights) the
            // login does nothing.
            if (string.IsNullOrEmpty(GetCurrentDeviceID()))
            {
                return;
            }

            if (string.IsNullOrEmpty(productCode))
            {
                // "PROFI" must be tested before "PROF" because any code containing the first also
                // contains the second: "XPROFI1" maps to "INF" and "XPROF1" to "PRO". A code
                // matching neither leaves productCode empty, and ResolveProvider then throws.
                if (codice_ut.ToUpper().Contains("PROFI"))
                {
                    productCode = "INF";
                }
                else if (codice_ut.ToUpper().Contains("PROF"))
                {
                    productCode = "PRO";
                }
            }

            IAISProvider provider = ResolveProvider(productCode);
            AISUser user = provider.RetreiveUser(codice_ut);
            if (user != null)
            {
                if (user.Type == UserType.Physician)
                {
                    AgreementInfo agreement = provider.GetSetupAgreement();
                    if (agreement != null && agreement.ProductVersion == null)
                    {
                        agreement.ProductVersion = provider.GetProductVersion();
                    }
                    // SendLicense is the last operand, so the network call happens only when the
                    // setup agreement's product version is newer than the user's recorded one and
                    // the user has a product serial. Example: 5.1 against a recorded 5.0 passes
                    // the first test.
                    if(agreement.ProductVersion > user.License.Agreement.ProductVersion && 
                        !string.IsNullOrEmpty(user.License.ProductSerialNumber) &&
                        SendLicense(user, productCode,provider.GetProductVersion(), agreement.AcceptanceDate, agreement.Version))
                    {
                        // The agreement is copied to the user and persisted only after the service
                        // accepted it, so a failed send meets the same conditions again on the
                        // next login.
                        user.License.Agreement.AcceptanceDate = agreement.AcceptanceDate;
                        user.License.Agreement.Version = agreement.Version;
                        user.License.Agreement.ProductVersion = agreement.ProductVersion;
                        provider.SetUserLicense(user);
                    }
                }
            }
        }

        /// <summary>
        /// Invia i seriali utente/prodotto e gli estremi del consenso al servizio di aggiornamento
        /// </summary>
        private bool SendLicense(AISUser user, string productCode, Version productVersion, DateTime licenseAcceptanceDate, Version licenseVersion)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            SetProductLicenseVersion setProductLicenseVersion = new SetProductLicenseVersion();

            setProductLicenseVersion.ClientIp = LocalIPAddress();
            setProductLicenseVersion.CustomerId = string.Empty;
            setProductLicenseVersion.DeviceId = GetCurrentDeviceID();
            setProductLicenseVersion.LicenseAcceptanceDate = licenseAcceptanceDate;
            setProductLicenseVersion.LicenseVersion = licenseVersion.ToString();
            setProductLicenseVersion.ProductCode = productCode;
            // Ids join the lower-cased product code, a kind tag and a serial. For product "VEN",
            // serial "123" and user serial "9", the customer id is "ven:customers:123;
            // ext:customers:9". An empty or null user serial drops the second part.
            setProductLicenseVersion.ProductCustomerId = productCode.ToLower() + ":customers:" + user.License.ProductSerialNumber;
            if (!string.IsNullOrEmpty(user.License.UserSerialNumber))
            {
                setProductLicenseVersion.ProductCustomerId += "; ext:customers:" + user.License.UserSerialNumber;
            }
            setProductLicenseVersion.ProductUserId = productCode.ToLower() + ":users:" + user.FiscalCode;
            setProductLicenseVersion.ProductVersion = productVersion.ToString();
            setProductLicenseVersion.UserDescription = user.LastName + " " + user.FirstName;

            return new UpdatesManager().SetProductLicenseVersion(setProductLicenseVersion);
        }

        /// <summary>
        /// Returns the first IPv4 address of the host's DNS entry in list order, or an empty string
        /// when there is none; IPv6 addresses are skipped.
        /// </summary>
        private string LocalIPAddress()
        {
            string localIp = "";
            foreach (IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ip.AddressFamily.Equals(AddressFamily.InterNetwork))
                {
                    localIp = ip.ToString();
                    break;
                }
            }
            return localIp;
        }

        void CreateDeviceID()
        {
            // The key is opened writable because a missing DeviceID is written here. This needs
            // rights to the local machine hive, which GetCurrentDeviceID checks before calling.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VALVIVEX", true);
            if (key == null)
            {
                key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\VALVIVEX");
            }
            if (key.GetValue("DeviceID") == null)
            {
                key.SetValue("DeviceID", Guid.NewGuid().ToString(), RegistryValueKind.String);
            }
            key.Close();
            key = null;
        }

        /// <summary>
        /// Reads the DeviceID and creates it first only when the process is elevated. A
        /// non-elevated process on a machine without the value gets null, which Login and
        /// CheckUpdate take as a reason to stop.
        /// </summary>
        string GetCurrentDeviceID()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VALVIVEX");
            if (key == null || key.GetValue("DeviceID") == null)
            {
                if (IsElevated())
                {
                    CreateDeviceID();
                    if (key != null)
                        key.Close();
                    // The key is reopened because the handle taken before CreateDeviceID was null
                    // or lacked the new value.
                    key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VALVIVEX");
                }
            }
            if (key == null)
            {
                return null;
            }
            string deviceIP = (string)key.GetValue("DeviceID");
            key.Close();
            key = null;

            return deviceIP;
        }

        /// <summary>
        /// Maps the four product codes to their providers. A new product needs a branch here, or
        /// every call with its code throws.
        /// </summary>
        IAISProvider ResolveProvider(string productCode)
        {
            if (productCode == "INF")
            {
                return new InfantiaProvider();
            }
            else if (productCode == "PRO")
            {
                return new ProfimProvider();
            }
            else if (productCode == "PHW")
            {
                return new PhronesisProvider();
            }
            else if (productCode == "VEN")
            {
                return new VenereProvider();
            }
            throw new Exception("Product [" + productCode + "] code unknow");
        }

        /// <summary>
        /// Stops the same stopwatch that CheckUpdate times and republishes the manager's status as
        /// its text name.
        /// </summary>
        private void Manager_CheckCompleted(object sender, UpdatesManager.UpdateEventArgs e)
        {
            watch.Stop();
            CheckCompleted?.Invoke(this, new UpdateEventArgs() { UpdateStatus = e.UpdateStatus.ToString() });
        }

        public bool CheckUpdate(string productCode, string[] commandArgs, ref AISUser user)
        {
            IAISProvider provider = null;
            
            try
            {
                if (string.IsNullOrEmpty(GetCurrentDeviceID()))
                {
                    return false;
                }
                provider = ResolveProvider(productCode);
                // The status is reset to Undefined before any request, so an earlier Found or
                // NotFound does not remain during the check.
                provider.UpdateAvailable(UpdateStatus.Undefined);
                Check check = new Check();
                check.ClientIp = LocalIPAddress();
                check.DeviceId = GetCurrentDeviceID();
                check.ProductCode = provider.ProductFullCode.ToUpper();
                check.ProductVersion = provider.GetProductVersion().ToString();

                UpdatesManager manager = new UpdatesManager();
                manager.CheckCompleted += Manager_CheckCompleted;
                bool updateAvailable = false;

                // With no arguments, the default product code and version are checked as they are,
                // and only the other path sets Found or NotFound on the provider.
                if (commandArgs == null)
                {
                    updateAvailable = manager.Check(check);
                }
                else
                {
                    string[] keyValue;
                    foreach (string argument in commandArgs)
                    {
                        // Each argument is split on '='. A key other than CODICE_UTENTE without
                        // '=' throws when its missing value is read, which ends in the catch
                        // below.
                        keyValue = argument.Split(new char[] { '=' });
                        // The user is read at most once, and only if the caller passed none by
                        // ref; the loaded user goes back to the caller.
                        if (keyValue[0].Trim().ToUpper() == "CODICE_UTENTE" && user == null)
                        {
                            user = provider.RetreiveUser(keyValue[1]);
                        }
                        if (user != null)
                        {
                            if (!string.IsNullOrEmpty(user.CodeRegion))
                            {
                                if (check.Parameters == null)
                                {
                                    check.Parameters = new Parameters();
                                }
                                // The Exists checks keep a single Regione and a single ASL
                                // parameter, however many arguments follow the user.
                                if (!check.Parameters.Exists(p => p.Name == "Regione"))
                                {
                                    check.Parameters.Add(new Parameter() { Name = "Regione", Value = user.CodeRegion });
                                }
                            }
                            if (!string.IsNullOrEmpty(user.CodeASL))
                            {
                                if (check.Parameters == null)
                                {
                                    check.Parameters = new Parameters();
                                }
                                if (!check.Parameters.Exists(p => p.Name == "ASL"))
                                {
                                    check.Parameters.Add(new Parameter() { Name = "ASL", Value = user.CodeASL });
                                }
                            }
                        }
                        if (keyValue[0].Trim().ToUpper() != "CODICE_UTENTE")
                        {
                            // Any other key names a sub-component: the product code becomes the
                            // upper-cased full code plus "_BDPF" for "BDPF=3.2", and the version
                            // becomes "3.2". With several such arguments only the last one is
                            // sent.
                            check.ProductCode = provider.ProductFullCode.ToUpper() + "_" + keyValue[0].Trim();
                            check.ProductVersion = keyValue[1].Trim();
                        }
                    }

                    watch.Start();
                    updateAvailable = manager.Check(check);
                    watch.Stop();

                    timeElapsed = watch.Elapsed.TotalSeconds;

                    provider.UpdateAvailable(updateAvailable ? UpdateStatus.Found : UpdateStatus.NotFound);
                }

                manager.CheckCompleted -= Manager_CheckCompleted;

                return updateAvailable;
            }
            catch
            {
                // Failures after the provider was resolved are recorded as Error; an unknown
                // product code fails before that. The exception is always rethrown.
                if (provider != null)
                {
                    provider.UpdateAvailable(UpdateStatus.Error);
                }
                throw;
            }
        }

        /// <summary>
        /// True when the current Windows token is in the built-in Administrators role.
        /// </summary>
        private bool IsElevated()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
    }
}
