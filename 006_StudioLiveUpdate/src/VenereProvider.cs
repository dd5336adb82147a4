/*
 * Provider for product code "VEN". It locates the working folder through a current-user registry
 * value, derives the version from the executable, reads users from Access databases through OLE
 * DB, and keeps license agreements in the registry. ReadFromDB chains three databases: a group
 * table gives the user's own folder, where the user's record and the flagged region are read.
 * Agreements come from the local machine key, with the current-user key as fallback.
 * SetUserLicense writes the format ReadFromDB parses.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace StudioLiveUpdate
{
    class VenereProvider : IAISProvider
    {
        /// <summary>
        /// {0} takes the database file and {1} takes the workgroup file from GetDbFileRegistry.
        /// </summary>
        private string strCnn = "Provider=Microsoft.Jet.OLEDB.4.0;Password=<password>;User ID=MelredexGroup;Data Source={0};Persist Security Info=True;Jet OLEDB:System database={1}";
        private string productName = "VEN";
        private string productFileName = "venere.exe";
        private const string HKCU_PATH = @"software\VB and VBA Program Settings\Venere\Ambiente";
        private const string HKLM_PATH = @"software\valvivex\venere";
        private const string VENERE_KEY_PATH = "VENERE_WORK";
        /// <summary>
        /// Stands for "unknown": it is returned when the version cannot be read, and as a default
        /// it triggers the current-user fallback for agreements.
        /// </summary>
        private const string VERSION_NULL = "0.0.0";

        public Version GetProductVersion()
        {
            try
            {
                string strProductPath = GetVenereFilePath(VENERE_KEY_PATH, productFileName);
                FileVersionInfo v = FileVersionInfo.GetVersionInfo(strProductPath);
                // The fourth part is the executable's last-write date as yyMMdd, a six-digit
                // number. The file's private part, not its build part, fills the third place.
                string strDtBuild = File.GetLastWriteTime(strProductPath).ToString("yyMMdd");
                return new Version(
                    string.Format("{0}.{1}.{2}.{3}",
                        v.FileMajorPart,
                        v.FileMinorPart,
                        v.FilePrivatePart,
                        strDtBuild
                        ));
            }
            catch
            {
                // Any failure, such as a missing registry value or executable, yields 0.0.0
                // instead of an exception.
                return new Version(VERSION_NULL);
            }
        }

        public AISUser RetreiveUser(string userID)
        {
            return ReadFromDB(userID);
        }

        public void SetUserLicense(AISUser user)
        {
            // Users of any other type are ignored without error.
            UserStudio utente = user as UserStudio;
            if (utente != null)
            {
                SetUserLicense(utente);
            }
        }

        public void SetSetupAgreement(AgreementInfo info)
        {
            // Setup agreements are only read here, so Studio.Agreement with agree set throws for
            // this product.
            throw new NotSupportedException();
        }

        public AgreementInfo GetSetupAgreement()
        {
            AgreementInfo agreement = new AgreementInfo();
            RegistryKey key = Registry.LocalMachine.CreateSubKey(HKLM_PATH);
            if (key != null)
            {
                // A missing value gives version 0.0.0. The date keeps its default when missing or
                // unparsable, and it is parsed with en-US rules, so the month comes before the
                // day.
                agreement.Version = new Version((string)key.GetValue("VersionAgree", VERSION_NULL));

                DateTime dt;
                if (DateTime.TryParse((string)key.GetValue("AcceptanceDate", string.Empty), CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out dt))
                {
                    agreement.AcceptanceDate = dt;
                }

                key.Close();
            }
            // ProductVersion is always the installed executable's version, never a stored one.
            agreement.ProductVersion = GetProductVersion();
            return agreement;
        }

        public string ProductFullCode
        {
            get
            {
                return "Venere";
            }
        }

        public void UpdateAvailable(UpdateStatus state)
        {
            // The status name, for example "Found", is stored as text in LiveUpdateStatus, and the
            // key is created if needed.
            RegistryKey key = Registry.CurrentUser.OpenSubKey(HKCU_PATH,true);
            if (key == null)
            {
                key = Registry.CurrentUser.CreateSubKey(HKCU_PATH);
            }
            key.SetValue("LiveUpdateStatus", state.ToString());
            key.Close();
        }

        private string GetVenereFilePath(string key,string fileName)
        {
            // A missing value gives an empty folder and so the bare file name, while a missing key
            // throws on the null key.
            return Path.Combine((string)Registry.CurrentUser.OpenSubKey(HKCU_PATH).GetValue(key, String.Empty), fileName);
        }

        private string GetDbFileRegistry()
        {
            return GetVenereFilePath(VENERE_KEY_PATH, "Melredex.mdw");
        }
        
        /// <summary>
        /// Returns null for a code that is empty, "0" or negative, when no rows match, or when any
        /// step fails. A non-numeric code throws FormatException from int.Parse, which sits outside
        /// the try.
        /// </summary>
        UserStudio ReadFromDB(string code_ut)
        {
            UserStudio utente = null;
            string percorso = null;
            Guid idRowGuid = new Guid();
            OleDbConnection cnn = null;

            if (string.IsNullOrEmpty(code_ut))
            {
                code_ut = "0";
            }

            if (int.Parse(code_ut) > 0)
            {
                try
                {
                    // step 1

                    cnn = new OleDbConnection(string.Format(strCnn, GetVenereFilePath(VENERE_KEY_PATH, "utenti.mdb"), GetDbFileRegistry()));
                    cnn.Open();
                    // Step 1 reads the working folder's utenti.mdb for the user's own folder and
                    // row GUID. With no match the folder stays null and the later steps are
                    // skipped.
                    OleDbCommand cmd = new OleDbCommand("SELECT * FROM Medici_Gruppo WHERE (cod_smi = ?)", cnn);
                    cmd.Parameters.AddWithValue("@cod_smi", int.Parse(code_ut));
                    OleDbDataReader reader = cmd.ExecuteReader();
                    if (reader.Read())
                    {
                        percorso = ReadValue<string>(reader, "percorso");
                        idRowGuid = ReadValue<Guid>(reader, "idRowGuid");
                    }
                    reader.Close();
                    cnn.Close();

                    // step 2

                    if (!string.IsNullOrEmpty(percorso))
                    {
                        cnn = new OleDbConnection(string.Format(strCnn, Path.Combine(percorso, "utenti.mdb"), GetDbFileRegistry()));
                        cnn.Open();
                        cmd = new OleDbCommand("SELECT * FROM Medico WHERE (cod_smi = ?)", cnn);
                        cmd.Parameters.AddWithValue("@cod_smi", int.Parse(code_ut));
                        reader = cmd.ExecuteReader();
                        if (reader.Read())
                        {
                            utente = new UserStudio();
                            utente.FirstName = ReadValue<string>(reader, "nome");
                            utente.LastName = ReadValue<string>(reader, "cognome");                            
                            // If either name part is empty, the whole name comes from NOMIN into
                            // LastName, so SendLicense's description becomes that name plus a
                            // space.
                            if (string.IsNullOrEmpty(utente.FirstName) || string.IsNullOrEmpty(utente.LastName))
                            {
                                utente.FirstName = "";
                                utente.LastName = ReadValue<string>(reader, "NOMIN");
                            }
                            utente.FiscalCode = ReadValue<string>(reader, "CodFis");
                            utente.Type = UserType.Physician;
                            utente.Id = ReadValue<int>(reader, "cod_smi");
                            utente.RecIdExt = 0;
                            utente.UID = idRowGuid;
                            utente.Code_Ut = code_ut;
                            // A null ASL column reads as 0, so CodeASL becomes "0" rather than
                            // empty, and CheckUpdate always sends an ASL parameter for a user read
                            // here.
                            utente.CodeASL = ReadValue<int>(reader, "codice_asl").ToString();
                        }                        
                        reader.Close();
                        cnn.Close();
                        if (utente != null)
                        {
                            cnn = new OleDbConnection(string.Format(strCnn, Path.Combine(percorso, "venere.mdb"), GetDbFileRegistry()));
                            cnn.Open();
                            // The region is the first row flagged 'X'; with no such row,
                            // CodeRegion is not assigned.
                            cmd = new OleDbCommand("SELECT * FROM Regioni WHERE (controllo='X')", cnn);
                            reader = cmd.ExecuteReader();
                            if (reader.Read())
                            {
                                utente.CodeRegion = ReadValue<string>(reader, "codistat");                                
                            }
                            reader.Close();
                            cnn.Close();
                        }                        
                    }

                    // step 3 (license)

                    if (utente != null)
                    {
                        // accordo sulla licenza per l'utente corrente (prende dal registry di macchina, se non puo prende dal registry utente)
                        utente.License = new UserLicense();
                        // These defaults mean no agreement: version 0.0.0, DateTime.MinValue and
                        // product version 0.0. As a result, Studio.Login sees a setup product
                        // version of 0.0.0 or higher as newer.
                        utente.License.Agreement.Version = new Version(VERSION_NULL);
                        utente.License.Agreement.AcceptanceDate = DateTime.MinValue;
                        utente.License.Agreement.ProductVersion = new Version();

                        try
                        {
                            // Splitting the empty string gives a one-element array, so with no
                            // stored value the length check fails and the defaults stay.
                            string[] pieces = string.Empty.Split('|');
                            RegistryKey agreementHistory = Registry.LocalMachine.OpenSubKey(HKLM_PATH + @"\License");
                            if (agreementHistory != null)
                            {
                                pieces = ((string)agreementHistory.GetValue("user_" + utente.Code_Ut, string.Empty)).Split('|');
                            }
                            // The stored value is
                            // "agreementVersion|yyyyMMddHHmmss|productVersion". If a piece fails
                            // to parse, the values already set are kept and the rest stay at their
                            // defaults, because the empty catch swallows the error.
                            if (pieces.Length == 3)
                            {
                                utente.License.Agreement.Version = new Version(pieces[0]);
                                utente.License.Agreement.AcceptanceDate = DateTime.ParseExact(pieces[1],"yyyyMMddHHmmss",CultureInfo.InvariantCulture);
                                utente.License.Agreement.ProductVersion = new Version(pieces[2]);
                            }
                        }
                        catch
                        {
                        }
                        
                        // Version compares by value, so this fallback runs whenever no valid
                        // machine-wide record changed the agreement version.
                        if (utente.License.Agreement.Version == new Version(VERSION_NULL))
                        {
                            RegistryKey key = Registry.CurrentUser.CreateSubKey(HKCU_PATH);
                            if (key != null)
                            {
                                utente.License.Agreement.Version = new Version((string)key.GetValue("VersionAgree", VERSION_NULL));

                                // The agreement version and date are stored once per key, but the
                                // product version is stored per user code.
                                utente.License.Agreement.ProductVersion = new Version((string)key.GetValue("AgreementProductVersion_" + utente.Code_Ut, VERSION_NULL));

                                DateTime dt;
                                if (DateTime.TryParse((string)key.GetValue("AcceptanceDate", string.Empty), CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out dt))
                                {
                                    utente.License.Agreement.AcceptanceDate = dt;
                                }

                                key.Close();
                            }
                        }

                        // The product serial is the user code itself. The user serial is always
                        // null here, so SendLicense adds no second customer id.
                        utente.License.ProductSerialNumber = GetProductSerialNumber(productName, utente);
                        utente.License.UserSerialNumber = GetUserSerialNumber(productName, utente);
                    }
                }
                catch
                {
                    // A half-read user is no user; the open database is released.
                    utente = null;
                    if (cnn != null)
                        cnn.Close();
                }
            }

            return utente;
        }

        void SetUserLicense(UserStudio user)
        {
            // Written under "user_" plus the user code, in the format ReadFromDB parses. The date
            // is cut to whole seconds.
            RegistryKey key = Registry.LocalMachine.CreateSubKey(HKLM_PATH + @"\License");
            if (key != null)
            {
                key.SetValue("user_" + user.Code_Ut, user.License.Agreement.Version.ToString() +
                    "|" + user.License.Agreement.AcceptanceDate.ToString("yyyyMMddHHmmss") +
                    "|" + user.License.Agreement.ProductVersion.ToString());
            }
        }
        
        string GetProductSerialNumber(string productName, UserStudio user)
        {
            // A null code or "0" gives an empty serial, which makes Studio.Login skip sending the
            // license.
            if (null != user.Code_Ut && user.Code_Ut != "0")
            {
                return user.Code_Ut;
            }
            return string.Empty;
        }

        string GetUserSerialNumber(string productName, UserStudio user)
        {
            return null;
        }

        /// <summary>
        /// A DB null becomes default(T): null for strings, 0 for int, Guid.Empty for Guid.
        /// Otherwise the value is unboxed, so T must match the stored type exactly; a 16-bit column
        /// read as int throws InvalidCastException.
        /// </summary>
        T ReadValue<T>(OleDbDataReader reader, string fieldName)
        {
            int ord = reader.GetOrdinal(fieldName);
            if (reader.IsDBNull(ord))
            {
                return default(T);
            }
            else
            {
                return (T)reader.GetValue(ord);
            }
        }

        /// <summary>
        /// No components are reported; the dictionary is always empty.
        /// </summary>
        public Dictionary<string, Version> GetComponents()
        {
            return new Dictionary<string, Version>();
        }
    }
}
