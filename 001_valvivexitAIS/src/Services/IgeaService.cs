/*
 * Implements the actions dispatched through GatewayServices. Execute checks the parameters each
 * action needs and calls the matching public method. Per-user key/value data goes to the personnel
 * web service when Context lists it, and WriteData also writes it to a local XML cache whose
 * folder comes from registry settings. Reads fall back to that cache when the web call gives
 * nothing. Creating an invoice first requires a cached licence status of "Valid" and any requested
 * key/value matches. It then starts the executable path stored in the cache, passing one encrypted
 * argument.
 */
using System;
using System.Linq;
using System.Text;
using valvivex.it.AIS.Services.Clients;
using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Collections.Specialized;
using Microsoft.Win32;
using valvivex.it.AIS.Connector.Common;
using System.Runtime.Serialization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace valvivex.it.AIS.Services
{
    [ComVisible(false)]
    public class IgeaService : IService
    {
        /// <summary>
        /// Key for the licence status. Per-user cache entries are named userUID_key, for example
        /// "&lt;guid&gt;_IgeaStatus".
        /// </summary>
        private const string _keyIgeaStatus = "IgeaStatus";
        /// <summary>
        /// Cache key for the executable path. It has no user prefix, so every user of the same
        /// cache file shares it.
        /// </summary>
        private const string _keyIgeaFile = "IgeaFile";
        
        #region PublicMethods

        /// <summary>
        /// Parameter names are read from a StringDictionary, so their case does not matter. Each
        /// branch throws the same ArgumentException for a missing key or a GUID that does not
        /// parse. An action not listed throws NotImplementedException.
        /// </summary>
        public ServiceResponse Execute(string action, StringDictionary param)
        {
            ServiceResponse response = new ServiceResponse()
            {
                Action = action
            };

            if (action == IgeaServiceActions.IgeaCanNewInvoice)
            {
                if (param.ContainsKey("userUID") == false) { throw new ArgumentException("param not valid");}
                if (param.ContainsKey("userFiscalCode") == false) { throw new ArgumentException("param not valid"); }
                string args = string.Empty;
                if (param.ContainsKey("args")) 
                {
                    args = param["args"];
                }
                Guid userUID;
                if (TryParseGUID(param["userUID"],out userUID))
                {
                    response.Result = CanCreateInvoice(userUID, param["userFiscalCode"], args);
                    return response;
                }
                throw new ArgumentException("param not valid");
            }

            else if (action == IgeaServiceActions.IgeaNewInvoice)
            {
                if (param.ContainsKey("userUID") == false) { throw new ArgumentException("param not valid"); }
                if (param.ContainsKey("userFiscalCode") == false) { throw new ArgumentException("param not valid"); }
                if (param.ContainsKey("patientUID") == false) { throw new ArgumentException("param not valid"); }
                if (param.ContainsKey("dbUID") == false) { throw new ArgumentException("param not valid"); }

                Guid userUID;
                if (TryParseGUID(param["userUID"],out userUID) == false) { throw new ArgumentException("param not valid"); }
                Guid patientUID;
                if (TryParseGUID(param["patientUID"], out patientUID) == false) { throw new ArgumentException("param not valid"); }
                Guid dbUID;
                if (TryParseGUID(param["dbUID"], out dbUID) == false) { throw new ArgumentException("param not valid"); }
                string args = string.Empty;

                if (param.ContainsKey("args"))
                {
                    args = param["args"];
                }
                response.Result = CreateInvoice(userUID, param["userFiscalCode"], patientUID, dbUID, args);
                return response;
            }
            else if (action == IgeaServiceActions.IgeaSetLicence)
            {
                if (param.ContainsKey("userUID") == false) { throw new ArgumentException("param not valid"); }
                if (param.ContainsKey("userFiscalCode") == false) { throw new ArgumentException("param not valid"); }
                if (param.ContainsKey("IgeaLicenceState") == false) { throw new ArgumentException("param not valid"); }
                
                Guid userUID;
                if (TryParseGUID(param["userUID"],out userUID) == false) { throw new ArgumentException("param not valid"); }
                response.Result = SetLicence(userUID, param["userFiscalCode"], param["IgeaLicenceState"]);
                return response;
            }
            else if (action == IgeaServiceActions.IgeaWriteData)
            {
                if (param.ContainsKey("userUID") == false) { throw new ArgumentException("param not valid"); }
                if (param.ContainsKey("userFiscalCode") == false) { throw new ArgumentException("param not valid"); }
                if (param.ContainsKey("keyParam") == false) { throw new ArgumentException("param not valid"); }
                if (param.ContainsKey("valueParam") == false) { throw new ArgumentException("param not valid"); }

                Guid userUID;
                if (TryParseGUID(param["userUID"], out userUID) == false) { throw new ArgumentException("param not valid"); }
                response.Result = WriteData(userUID,param["userFiscalCode"],param["keyParam"],param["valueParam"]);
                return response;
            }
            else if (action == IgeaServiceActions.IgeaReadData)
            {
                if (param.ContainsKey("userUID") == false) { throw new ArgumentException("param not valid"); }
                if (param.ContainsKey("userFiscalCode") == false) { throw new ArgumentException("param not valid"); }
                if (param.ContainsKey("keyParam") == false) { throw new ArgumentException("param not valid"); }
                Guid userUID ;
                if (TryParseGUID(param["userUID"], out userUID) == false) { throw new ArgumentException("param not valid"); }
                response.Result = ReadData(userUID, param["userFiscalCode"], param["keyParam"]);
                    return response;
            }
            else if (action == IgeaServiceActions.IgeaSetSetup)
            {
                // Only the path is required. No user identity is checked for this action.
                if (param.ContainsKey("igeaFile") == false) { throw new ArgumentException("param not valid"); }
                 response.Result = SetSetup(param["igeaFile"]);
                 return response;
            }
            throw new NotImplementedException("Wrong action " + action);
        }

        public bool SetSetup(string igeaFile) 
        {
            // Stores the path as given. IgeaExe later returns "" if that file no longer exists,
            // and CreateInvoice then returns false.
            IgeaExe = igeaFile;
            return true;
        }

        /// <summary>
        /// The licence is just the IgeaStatus key, so CheckIgeaStatus reads back what this writes.
        /// </summary>
        public bool SetLicence(Guid userUID, string userFiscalCode, string licenceStatus) 
        {
            return WriteData(userUID, userFiscalCode, _keyIgeaStatus, licenceStatus);
        }

        /// <summary>
        /// Returns false when the checks fail or no existing executable is recorded. Otherwise it
        /// starts the process and returns true without waiting for it. The plaintext is "newInvoice
        /// &lt;ticks&gt; &lt;user&gt; &lt;patient&gt; &lt;archive&gt;", so the current ticks make
        /// each argument differ. Base64 has no spaces, so the result arrives as a single argument.
        /// </summary>
        public bool CreateInvoice(Guid userUID, string userFiscalCode, Guid patientUID, Guid uidArchivio, string args)
        {
            if (CanCreateInvoice(userUID, userFiscalCode, args))
            {
                string appName = IgeaExe;
                if (string.IsNullOrEmpty(appName) == false)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(Encrypt("newInvoice " + DateTime.Now.Ticks + " " + userUID.ToString() + " " + patientUID.ToString() + " " + uidArchivio.ToString()));
                    Process.Start(new ProcessStartInfo(appName, sb.ToString()));
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Rijndael in CBC mode, with a 256-bit key derived by Rfc2898DeriveBytes from PasswordHash
        /// and SaltKey, and an IV taken from the ASCII bytes of VIKey. The IV must be 16 bytes to
        /// match the default 128-bit block. With zero padding, the receiver has to strip trailing
        /// zero bytes after decrypting.
        /// </summary>
        private String Encrypt(String plainText)
        {
            byte[] plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);

            var password = new Rfc2898DeriveBytes(PasswordHash, Encoding.ASCII.GetBytes(SaltKey));
            byte[] keyBytes = password.GetBytes(32);

            var symmetricKey = new RijndaelManaged() { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros };

            var encryptor =  symmetricKey.CreateEncryptor(keyBytes, Encoding.ASCII.GetBytes(VIKey));
            byte[] cipherTextBytes;
            using (var memoryStream = new System.IO.MemoryStream())
            {
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    cryptoStream.FlushFinalBlock();
                    // ToArray is read after FlushFinalBlock, so the final padded block is
                    // included.
                    cipherTextBytes = memoryStream.ToArray();
                    cryptoStream.Close();
                }
                memoryStream.Close();
            }
            return Convert.ToBase64String(cipherTextBytes);
        }

        /// <summary>
        /// Inputs to Encrypt's key derivation and IV. Changing any of them changes every argument
        /// CreateInvoice produces.
        /// </summary>
        readonly private string PasswordHash = "<PASSWORD_HASH>";
        readonly private string SaltKey = "<SALT_KEY>";
        readonly private string VIKey = "<IV_KEY_16CHARS>";        
        
        /// <summary>
        /// args uses the same comma-separated key=value format as Execute's param. Example:
        /// "plan=gold,seat=2" passes only if the status is Valid and ReadData returns exactly
        /// "gold" and "2" for "plan" and "seat". Values are compared case-sensitively. Because of
        /// &amp;&amp;, ReadData is not called again after the first mismatch.
        /// </summary>
        public bool CanCreateInvoice(Guid userUID, string fiscalCode, string args)
        {
            bool result = CheckIgeaStatus(userUID, fiscalCode, "Valid");
            if (result == true && string.IsNullOrEmpty(args) == false)
            {
                StringDictionary arg = HelperServices.ParseParam(args);
                foreach (string key in arg.Keys)
                {
                    result = result && ReadData(userUID, fiscalCode, key.ToString()) == arg[key];
                }
            }
            return result;
        }

        public bool WriteData(Guid userUID, string fiscalCode, string keyParam, string valueParam)
        {
            try
            {
                // Every web error is swallowed. The finally block writes the local cache whether
                // the web call ran, failed or was skipped. The method returns true unless that
                // local write throws.
                if (WebConnectionEnabled)
                {
                    PersonnelServiceClient client = new PersonnelServiceClient();
                    client.SetInfo(userUID, fiscalCode, keyParam, valueParam); 
                }
                
            }
            catch (System.Net.WebException) {
                
            }
            catch (Exception)
            {
                
            }
            finally 
            {
                WriteLocalData(userUID.ToString() + "_" + keyParam, valueParam);
            }
            return true;
        }

        /// <summary>
        /// A non-null web value is returned as is. Otherwise the local cache is read: when the
        /// service is not configured, the call failed, or the reply lacked the node. A missing
        /// cache key gives "".
        /// </summary>
        public string ReadData(Guid userUID, string fiscalCode, string keyParam)
        {
            string result = null;
            try
            {
                if (WebConnectionEnabled)
                {
                    PersonnelServiceClient client = new PersonnelServiceClient();
                    result = client.GetInfo(userUID, fiscalCode, keyParam); 
                }
            }
            catch (System.Net.WebException)
            {

            }
            catch (Exception)
            {
                
            }
            if (result == null)
            {
                result = ReadLocalData(userUID.ToString() + "_" + keyParam);
            }
            return result;
        }

        /// <summary>
        /// Refreshes the cached status through ReadData, then decides from the cache alone.
        /// ReadData gives "" rather than null for an unknown status, so "" is cached and the check
        /// fails. "NOT_FOUND" applies only when the key was never written. ToLower on both sides
        /// makes "VALID" match "Valid".
        /// </summary>
        private bool CheckIgeaStatus(Guid userUID, string fiscalCode, string status) 
        {
            string GSRstatus = string.Empty;
            string keyLocalData = userUID.ToString() + "_" + _keyIgeaStatus;
            try
            {
                GSRstatus = ReadData(userUID, fiscalCode, _keyIgeaStatus);
                WriteLocalData(keyLocalData, GSRstatus);
            }
            catch (Exception) { }

            return (ReadLocalData(keyLocalData, "NOT_FOUND").ToLower() == status.ToLower());
        }

        #endregion

        #region PrivateMethods

        /// <summary>
        /// Any text the Guid constructor accepts passes. Null or malformed text gives Guid.Empty
        /// and false.
        /// </summary>
        private bool TryParseGUID(string guid, out Guid guidOut)
        {
            try
            {
                guidOut = new Guid(guid);
                return true;
            }
            catch (Exception)
            {
                guidOut = Guid.Empty;
                return false;
            }
        }

        /// <summary>
        /// Recomputed on every access, with fresh registry reads each time. A flag of "ON" (any
        /// case) under one HKLM key switches the lookup to HKCU. The first of two keys that exists
        /// there supplies "Path Archivi Base". If that value is empty or names no existing folder,
        /// the common application-data default is used. The chosen folder is created if it is
        /// missing.
        /// </summary>
        private string LocaldataFile
        {
            get
            {
                string defaultPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"VALVIVEX\Connector\Data");
                RegistryKey baseKey = Registry.LocalMachine;
                RegistryKey ivirusKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Melredex\Intermed");
                
                if (ivirusKey != null && ((string)ivirusKey.GetValue("MDR", "OFF")).ToUpper() == "ON")
                {
                    baseKey = Registry.CurrentUser;
                }
                if (ivirusKey != null)
                {
                    ivirusKey.Close();
                }

                RegistryKey key = baseKey.OpenSubKey(@"SOFTWARE\Melredex\Profim2000");
                if(key == null)
                {
                    key = baseKey.OpenSubKey(@"SOFTWARE\Melredex\Infantia");
                }

                string MDRPathBase = null;
                if (key != null)
                {
                    MDRPathBase = (string)key.GetValue("Path Archivi Base", string.Empty);
                    key.Close();
                }

                if (string.IsNullOrEmpty(MDRPathBase) || !Directory.Exists(MDRPathBase))
                {
                    MDRPathBase = defaultPath;
                }

                if (!Directory.Exists(MDRPathBase))
                {
                    Directory.CreateDirectory(MDRPathBase);
                }
                return Path.Combine(MDRPathBase, "IgeaLocalData.cache");
            }
        }
        
        /// <summary>
        /// Loads the whole file on every call. A missing file counts as empty. Keys are
        /// case-insensitive because the data is held in a StringDictionary.
        /// </summary>
        private string ReadLocalData(string key, string defaultValue = "")
        {
            StringDictionary sd = new StringDictionary();
            if (System.IO.File.Exists(LocaldataFile))
            {
                using (XmlReader reader = XmlReader.Create(LocaldataFile))
                {
                    sd = CreateFromXmlReader<StringDictionary>(reader);
                }
            }
            if(sd.ContainsKey(key))
            {
                return sd[key];
            }
            return defaultValue;
        }

        /// <summary>
        /// Read-modify-write of the whole file: load it, set or add the key, then write everything
        /// back. XmlWriter.Create replaces the previous contents.
        /// </summary>
        private void WriteLocalData(string key , string value)
        {
            StringDictionary sd = new StringDictionary();
            if (System.IO.File.Exists(LocaldataFile))
            {
                using (XmlReader reader = XmlReader.Create(LocaldataFile))
                {
                    sd = CreateFromXmlReader<StringDictionary>(reader);
                }
            }
            if (sd.ContainsKey(key))
            {
                sd[key] = value;
            } 
            else
            {
                sd.Add(key, value);
            }
            XmlWriter writer = XmlWriter.Create(LocaldataFile);
            DataContractSerializer s = new DataContractSerializer(sd.GetType());
            s.WriteObject(writer, sd);
            writer.Flush();
            writer.Close();
        }

        private T CreateFromXmlReader<T>(XmlReader xmlReader)
        {
            DataContractSerializer ser = new DataContractSerializer(typeof(T));

            return (T)ser.ReadObject(xmlReader);
        }

        /// <summary>
        /// Returns the stored path only if that file exists now. An unset key and a missing file
        /// both give "", which CreateInvoice treats as no executable.
        /// </summary>
        private string IgeaExe
        {
            get
            {
                string folder = ReadLocalData(_keyIgeaFile);
                if (string.IsNullOrEmpty(folder) == false && File.Exists(folder) == false)
                {
                    folder = string.Empty;
                }

                return folder;
            }
            set
            {
                WriteLocalData(_keyIgeaFile, value);
            }
        }

        /// <summary>
        /// Web calls happen only when Context.Services has a "PersonnelService" entry. Without it,
        /// all reads and writes use the local cache.
        /// </summary>
        private bool WebConnectionEnabled
        {
            get
            {
                return Context.Services.ContainsKey("PersonnelService");
            }
        }

        #endregion
    }
}
