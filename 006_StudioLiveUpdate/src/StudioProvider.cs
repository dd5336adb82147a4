/*
 * Implements the provider interface for products whose data live in OLE DB databases found through
 * values under a per-product registry key. Each method opens its own connection from strCnn,
 * filling in a database file and the workgroup file from GetDbFileRegistry, with paths read by
 * GetRegistryInfo. ReadFromDB builds a UserStudio from the accounts database, its licensing
 * SETTINGS rows and serial numbers from the licenses database, plus an ASL code from a lookup
 * database when the user row lacks one. SetUserLicense writes those SETTINGS rows back. The setup
 * agreement and update status go to the registry, and GetComponents turns data-bank flags and
 * dates into versions.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace StudioLiveUpdate
{
    /// <summary>
    /// Shared provider for the Access (Jet) products: databases found through registry paths under
    /// SOFTWARE\Melredex.
    /// </summary>
    abstract class StudioProvider : IAISProvider
    {
        /// <summary>
        /// Each subclass returns its own code here; nothing in this base class reads it.
        /// </summary>
        public abstract string ProductFullCode { get; }

        /// <summary>
        /// Names the subkey under both the setup-data path and the product path, and is the value
        /// matched against BANCHEDATI.sApplicat in GetComponents.
        /// </summary>
        string productName;
        string productFileName;
        /// <summary>
        /// Local-machine base path for agreement and update-status values; productName is appended
        /// to it.
        /// </summary>
        string strRegistySetupData = @"SOFTWARE\Melredex\SetupData\";
        /// <summary>
        /// {0} takes the database file and {1} the workgroup file; every connection here fills {1}
        /// with GetDbFileRegistry().
        /// </summary>
        string strCnn = "Provider=Microsoft.Jet.OLEDB.4.0;" +
                        "Password=YOUR_DB_PASSWORD;" + 
                        "User ID=MelredexGroup;" +
                        "Data Source={0};" +
                        "Persist Security Info=True;Jet OLEDB:System database={1}";


        /// <summary>
        /// The name is compared case-insensitively against a single value; every other name gets
        /// the other executable.
        /// </summary>
        public StudioProvider(string productName)
        {
            this.productName = productName;

            if (productName.ToUpper() == "PROFIM2000")
                productFileName = "Profim2000.exe";
            else
                productFileName = "Infantia.exe";
        }

        /// <summary>
        /// Builds major.minor.private.date: the first three parts come from the file version and
        /// the last from the file's last write time as yyMMdd. A file version with parts 5, 2, 0
        /// (build) and 7 (private) gives 5.2.7 followed by six date digits, so the build part is
        /// dropped.
        /// </summary>
        public Version GetProductVersion()
        {
            string strPathData = Path.Combine(GetRegistryInfo("Path Applicativo"), productFileName);
            FileVersionInfo f = FileVersionInfo.GetVersionInfo(strPathData);
            
            string strFileDate = File.GetLastWriteTime(strPathData).ToString("yyMMdd");

            return new Version(string.Format("{0}.{1}.{2}.{3}", f.FileMajorPart, f.FileMinorPart, f.FilePrivatePart, strFileDate));
        }

        #region Implementazione metodi interfaccia
        /// <summary>
        /// Returns null when no user row matches the code.
        /// </summary>
        public AISUser RetreiveUser(string userID)
        {
            return ReadFromDB(userID);
        }

        /// <summary>
        /// Only a UserStudio carries the Code_Ut needed for the settings key; any other AISUser is
        /// ignored without an error.
        /// </summary>
        public void SetUserLicense(AISUser user)
        {
            UserStudio u = user as UserStudio;
            if (u != null)
                SetUserLicense(u);
        }

        /// <summary>
        /// CreateSubKey opens the key for writing and creates it when missing. The date is written
        /// with en-US formatting, the same culture GetSetupAgreement parses with, so the value
        /// reads back correctly.
        /// </summary>
        public void SetSetupAgreement(AgreementInfo info)
        {
            RegistryKey rk = Registry.LocalMachine.CreateSubKey(strRegistySetupData + productName);
            if (rk != null)
            {
                rk.SetValue("VersionAgree", info.Version.ToString());
                rk.SetValue("AcceptanceDate", info.AcceptanceDate.ToString(CultureInfo.CreateSpecificCulture("en-US")));
                rk.Close();
            }
        }

        /// <summary>
        /// An unreadable or missing date leaves AcceptanceDate at its default of DateTime.MinValue.
        /// ProductVersion comes from GetProductVersion whether or not the key exists.
        /// </summary>
        public AgreementInfo GetSetupAgreement()
        {
            AgreementInfo info = new AgreementInfo();
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(strRegistySetupData + productName);

            if (rk != null)
            {
                // No VersionAgree, as with no key at all, means not yet accepted: 0.0.0.
                info.Version = new Version((string)rk.GetValue("VersionAgree", "0.0.0"));
                
                DateTime dtAgree = DateTime.MinValue;
                if (DateTime.TryParse((string)rk.GetValue("AcceptanceDate", string.Empty), CultureInfo.CreateSpecificCulture("en-US"), DateTimeStyles.None, out dtAgree))
                    info.AcceptanceDate = dtAgree;

                rk.Close();
            }
            else
                info.Version = new Version("0.0.0");

            info.ProductVersion = GetProductVersion();
            return info;
        }

        /// <summary>
        /// Stores the enum member's name rather than its number under LiveUpdateStatus. The key is
        /// opened writable, or created when it is absent.
        /// </summary>
        public void UpdateAvailable(UpdateStatus state)
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(strRegistySetupData + productName, true);

            if (rk == null)
                rk = Registry.LocalMachine.CreateSubKey(strRegistySetupData + productName);

            rk.SetValue("LiveUpdateStatus", state.ToString());
            rk.Close();
        }

        // Restitusice un dictionary con come chiave il codice del componente come concordato anche con il Prodotto
        public Dictionary<string, Version> GetComponents()
        {
            // Keys are fixed codes, so there are no duplicates. When no BANCHEDATI row matches
            // productName, the dictionary comes back empty.
            Dictionary<string, Version> components = new Dictionary<string, Version>();

            // The data-bank file path is read from another product's registry key; see
            // GetDbFileBancheDati.
            OleDbConnection conn = new OleDbConnection(string.Format(strCnn, GetDbFileBancheDati(), GetDbFileRegistry()));
            conn.Open();

            // productName is bound to the single ? placeholder. Because of the LEFT JOIN, a
            // data-bank row with no matching UTENTI row has null flags, which ReadValue turns into
            // false, so only IMX and HOTFIX are then added.
            OleDbCommand comm = CreateCommand("SELECT TOP 1 BANCHEDATI.sApplicat, BANCHEDATI.dApplicat, UTENTI.lFarmaci, BANCHEDATI.dFarmaci, UTENTI.lParaFarm, BANCHEDATI.dParaFarm, UTENTI.lOmeop, BANCHEDATI.dOmeopat, UTENTI.lInteraz, BANCHEDATI.dInterazio, UTENTI.lSchede, BANCHEDATI.dSchedeTec, UTENTI.lTabelle, BANCHEDATI.dTabelle, " +
                                                "UTENTI.lEsenzioni, BANCHEDATI.dEsenzioni, UTENTI.lProblemi, BANCHEDATI.dProblemi, UTENTI.lPrestazio, BANCHEDATI.dPrestaz, UTENTI.lPrestAgg, BANCHEDATI.dPrestAgg, UTENTI.lTesti, BANCHEDATI.dTesti, UTENTI.lBilanci, BANCHEDATI.dBilanci, UTENTI.lModuli, BANCHEDATI.dModuli, BANCHEDATI.dObbligatorio, " +
                                                "UTENTI.lIntermedix, BANCHEDATI.dIntermedix " +
                                                " FROM BANCHEDATI LEFT JOIN UTENTI ON BANCHEDATI.sApplicat = UTENTI.codice_ut " +
                                                " WHERE BANCHEDATI.sApplicat=?", conn, productName);

            OleDbDataReader dr = comm.ExecuteReader();

            if (dr.Read())
            {
                // A component is added only when its flag reads true. Its date becomes a
                // year.month.day version, so year Y, month 3, day 5 gives Y.3.5.
                if (ReadValue<bool>(dr, "lFarmaci") == true)
                {
                    components.Add("DRUGS_F", ComposeComponentVersion(ReadValue<DateTime>(dr, "dFarmaci")));
                }
                if (ReadValue<bool>(dr, "lParaFarm") == true)
                {
                    components.Add("DRUGS_P", ComposeComponentVersion(ReadValue<DateTime>(dr, "dParaFarm")));
                }
                if (ReadValue<bool>(dr, "lOmeop") == true)
                {
                    components.Add("DRUGS_O", ComposeComponentVersion(ReadValue<DateTime>(dr, "dOmeopat")));
                }
                if (ReadValue<bool>(dr, "lInteraz") == true)
                {
                    components.Add("DRUGS_INTERACTIONS", ComposeComponentVersion(ReadValue<DateTime>(dr, "dInterazio")));
                }
                if (ReadValue<bool>(dr, "lSchede") == true)
                {
                    components.Add("DRUGS_DATASHEET", ComposeComponentVersion(ReadValue<DateTime>(dr, "dSchedeTec")));
                }
                if (ReadValue<bool>(dr, "lTabelle") == true)
                {
                    components.Add("TABLES", ComposeComponentVersion(ReadValue<DateTime>(dr, "dTabelle")));
                }
                if (ReadValue<bool>(dr, "lEsenzioni") == true)
                {
                    components.Add("EXEMPTIONS", ComposeComponentVersion(ReadValue<DateTime>(dr, "dEsenzioni")));
                }
                if (ReadValue<bool>(dr, "lProblemi") == true)
                {
                    components.Add("PROBLEMS", ComposeComponentVersion(ReadValue<DateTime>(dr, "dProblemi")));
                }
                if (ReadValue<bool>(dr, "lPrestazio") == true)
                {
                    components.Add("EXAMS", ComposeComponentVersion(ReadValue<DateTime>(dr, "dPrestaz")));
                }
                if (ReadValue<bool>(dr, "lPrestAgg") == true)
                {
                    components.Add("ADDITIONALPROCEDURES", ComposeComponentVersion(ReadValue<DateTime>(dr, "dPrestAgg")));
                }
                if (ReadValue<bool>(dr, "lTesti") == true)
                {
                    components.Add("DOCUMENTS", ComposeComponentVersion(ReadValue<DateTime>(dr, "dTesti")));
                }
                if (ReadValue<bool>(dr, "lBilanci") == true)
                {
                    components.Add("HEALTHCHECKS", ComposeComponentVersion(ReadValue<DateTime>(dr, "dBilanci")));
                }
                if (ReadValue<bool>(dr, "lModuli") == true)
                {
                    components.Add("REPORTS", ComposeComponentVersion(ReadValue<DateTime>(dr, "dModuli")));
                }

                // IMX is added without a flag check. A null dIntermedix reads as DateTime.MinValue
                // and so becomes version 1.1.1.
                components.Add("IMX", ComposeComponentVersion(ReadValue<DateTime>(dr, "dIntermedix")));
                // The HOTFIX version comes from a registry date string rather than from this row.
                components.Add("HOTFIX", GetDataFileObbligatori());
            }
            conn.Close();

            return components;
        }
        #endregion


        /// <summary>
        /// Funzione che legge il percorso applicativo dalla chiave di registro
        /// utilizzato dagli altri programmi
        /// </summary>
        /// <returns>Percorso o stringa vuota</returns>
        private string GetRegistryInfo(string key)
        {
            // Reads a value from this provider's own product key.
            return GetRegistryInfo(key, productName);
        }

        /// <summary>
        /// Funzione che legge il percorso applicativo dalla chiave di registro
        /// utilizzato dagli altri programmi
        /// </summary>
        /// <returns>Percorso o stringa vuota</returns>
        private string GetRegistryInfo(string key, string product)
        {
            // A missing value gives an empty string; Path.Combine of an empty folder and a file
            // name yields just the file name, which then resolves against the current directory.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Melredex\" + product);
            string value = (string)rk.GetValue(key, string.Empty);
            rk.Close();

            return value;
        }

        /// <summary>
        /// Only a row with sLivello '0' and the given codice_ut counts; when none matches, the
        /// method returns null with no further lookups. uselessCode keeps the row's sLuogoStud for
        /// the ASL fallback further down.
        /// </summary>
        private UserStudio ReadFromDB(string code_ut)
        {
            UserStudio user = null;
            string uselessCode = String.Empty;

            OleDbConnection conn = new OleDbConnection(string.Format(strCnn, GetDbFileAccounts(), GetDbFileRegistry()));
            conn.Open();

            OleDbCommand comm = CreateCommand("SELECT * FROM UTENTI WHERE (sLivello = '0') and (codice_ut = ?)", conn, code_ut);
            OleDbDataReader dr = comm.ExecuteReader();

            if (dr.Read())
            {
                user = new UserStudio();
                user.FirstName = ReadValue<string>(dr, "sNomeUten");
                user.LastName = ReadValue<string>(dr, "sCognUten");
                user.FiscalCode = ReadValue<string>(dr, "sCodFisc");
                user.Id = ReadValue<int>(dr, "Rec_Id");
                user.RecIdExt = ReadValue<int>(dr, "nRecIdExt");
                user.UID = ReadValue<Guid>(dr, "idRowGuid");
                user.Code_Ut = ReadValue<string>(dr, "codice_ut");
                // A missing region stays null through ?., and a short one is right-padded with
                // zeros, so "8" becomes "800".
                user.CodeRegion = ReadValue<string>(dr, "sRegione")?.PadRight(3, '0');
                user.CodeASL = ReadValue<string>(dr, "sCodRegAsl");
                // Keeps only the last three characters, so "080112" becomes "112".
                if (!string.IsNullOrEmpty(user.CodeASL))
                    user.CodeASL = user.CodeASL.Substring(user.CodeASL.Length - 3, 3);
                uselessCode = ReadValue<string>(dr, "sLuogoStud"); // Codice Istat del comune
            }

            dr.Close();

            if (user != null)
            {
                // Licensing settings are stored under the user code plus ".0", so user "U1" uses
                // sCodUtente "U1.0"; SetUserLicense builds the same key.
                string userLicenseKey = code_ut + ".0";
                user.License = new UserLicense();
                // Both versions start at 0.0 and keep that value when their setting row is
                // missing.
                user.License.Agreement.ProductVersion = new Version();
                user.License.Agreement.Version = new Version();
                // Reports whether the licenses database holds a matching subscription row for this
                // user's letter code; see IsAbbonato.
                user.License.ServicesEnabled = IsAbbonato(productName, user.Code_Ut);

                comm = CreateCommand("SELECT * FROM SETTINGS WHERE (sCategoria = 'Licensing') AND (sCodUtente = ?)", conn, userLicenseKey);

                dr = comm.ExecuteReader();

                // Rows are matched by sChiave; if a key appears more than once, the last row read
                // wins.
                while (dr.Read())
                {
                    if (dr.GetString(dr.GetOrdinal("sChiave")) == "LicenseProductVersion")
                        user.License.Agreement.ProductVersion = new Version(ReadValue<string>(dr, "sValore"));

                    if (dr.GetString(dr.GetOrdinal("sChiave")) == "LicenseVersion")
                        user.License.Agreement.Version = new Version(ReadValue<string>(dr, "sValore"));

                    if (ReadValue<string>(dr, "sChiave") == "LicenseDate")
                    {
                        DateTime ld = DateTime.MinValue;
                        // TryParse uses the current culture, and SetUserLicense writes the date
                        // with the current culture too. A value that fails to parse stores
                        // DateTime.MinValue.
                        DateTime.TryParse(ReadValue<string>(dr, "sValore"), out ld);
                        user.License.Agreement.AcceptanceDate = ld;
                    }
                }
                dr.Close();
                conn.Close();

                // Both serial numbers come from the licenses database over their own connections,
                // after the accounts connection is closed.
                user.License.ProductSerialNumber = GetProductSerialNumber(productName, user);
                user.License.UserSerialNumber = GetUserSerialNumber(productName, user);

                // Recupera il CodeASL dal luogo di studio se non fornito
                conn = new OleDbConnection(string.Format(strCnn, GetDbFileFIMP(), GetDbFileRegistry()));
                conn.Open();
                // The lookup runs only when the user row gave no ASL code but did give the
                // sLuogoStud code. The first matching ASLREGION value is cut to its last three
                // characters, like the user's own code.
                if (string.IsNullOrEmpty(user.CodeASL) && (!string.IsNullOrEmpty(uselessCode)))
                {
                    comm = CreateCommand("SELECT TOP 1 ASL FROM ASLREGION WHERE CodIstatComune=?", conn, uselessCode);
                    dr = comm.ExecuteReader();
                    if (dr.Read())
                    {
                        user.CodeASL = ReadValue<string>(dr, "ASL");
                        user.CodeASL = user.CodeASL.Substring(user.CodeASL.Length - 3, 3);
                    }

                    dr.Close();
                }
                conn.Close();
            }
            else
                conn.Close();

            return user;
        }

        /// <summary>
        /// For each of the three licensing keys it counts the existing rows and prepares an UPDATE
        /// when one exists, or an INSERT otherwise. All three commands are built before any runs,
        /// so the counts reflect the table as it stood at the start. Arguments follow placeholder
        /// order: INSERT takes key then value, UPDATE takes value then key.
        /// </summary>
        private void SetUserLicense(UserStudio user)
        {
            OleDbConnection conn = new OleDbConnection(string.Format(strCnn, GetDbFileAccounts(), GetDbFileRegistry()));
            conn.Open();

            OleDbCommand[] values = new OleDbCommand[] { null, null, null };
            string userSettingKey = user.Code_Ut + ".0";

            // Controlla che esista, se non esiste chiama insert
            int value = (int)CreateCommand("SELECT count(*) as nRecord FROM SETTINGS WHERE (sCategoria = 'Licensing') AND (sChiave = 'LicenseVersion') AND (sCodUtente = ?)", conn, userSettingKey).ExecuteScalar();
            if (value == 0)
                values[0] = CreateCommand("INSERT INTO SETTINGS (sCodUtente, sCategoria, sChiave, sValore) VALUES (?, 'Licensing', 'LicenseVersion', ?)", conn, userSettingKey, user.License.Agreement.Version.ToString());
            else
                values[0] = CreateCommand("UPDATE SETTINGS set sValore = ? WHERE (sCategoria = 'Licensing') AND (sChiave = 'LicenseVersion') AND (sCodUtente = ?)", conn, user.License.Agreement.Version.ToString(), userSettingKey);


            value = (int)CreateCommand("SELECT count(*) as nRecord FROM SETTINGS WHERE (sCategoria = 'Licensing') AND (sChiave = 'LicenseDate') AND (sCodUtente = ?)", conn, userSettingKey).ExecuteScalar();
            if (value == 0)
                values[1] = CreateCommand("INSERT INTO SETTINGS (sCodUtente, sCategoria, sChiave, sValore) VALUES (?, 'Licensing', 'LicenseDate', ?)", conn, userSettingKey, user.License.Agreement.AcceptanceDate.ToString());
            else
                values[1] = CreateCommand("UPDATE SETTINGS set sValore = ? WHERE (sCategoria = 'Licensing') AND (sChiave = 'LicenseDate') AND (sCodUtente = ?)", conn, user.License.Agreement.AcceptanceDate.ToString(), userSettingKey);

            value = (int)CreateCommand("SELECT count(*) as nRecord FROM SETTINGS WHERE (sCategoria = 'Licensing') AND (sChiave = 'LicenseProductVersion') AND (sCodUtente = ?)", conn, userSettingKey).ExecuteScalar();
            if (value == 0)
                values[2] = CreateCommand("INSERT INTO SETTINGS (sCodUtente, sCategoria, sChiave, sValore) VALUES (?, 'Licensing', 'LicenseProductVersion', ?)", conn, userSettingKey, user.License.Agreement.ProductVersion.ToString());
            else
                values[2] = CreateCommand("UPDATE SETTINGS set sValore = ? WHERE (sCategoria = 'Licensing') AND (sChiave = 'LicenseProductVersion') AND (sCodUtente = ?)", conn, user.License.Agreement.ProductVersion.ToString(), userSettingKey);

            // Runs the version, date and product-version commands in that order on the one open
            // connection.
            foreach (OleDbCommand comm in values)
                comm.ExecuteNonQuery();

            conn.Close();
        }

        /// <summary>
        /// Picks the FIMEREGAPP row by a one-letter code: "P" when Code_Ut contains "PROFI" in any
        /// case, otherwise "G". The first four characters of the stored value are dropped, so
        /// "ABCD1234" gives "1234", and a null or empty value gives an empty string.
        /// </summary>
        private string GetProductSerialNumber(string productName, UserStudio user)
        {
            OleDbConnection conn = new OleDbConnection(string.Format(strCnn, GetDbFileLiceses(), GetDbFileRegistry()));
            conn.Open();
            string info = (string)new OleDbCommand("SELECT fld_008 as SERIAL_NUMBER FROM FIMEREGAPP WHERE fld_003 = '" + (user.Code_Ut.ToUpper().Contains("PROFI") ? "P" : "G") + "'", conn).ExecuteScalar();
            conn.Close();

            if (!string.IsNullOrEmpty(info))
                return info.Substring(4);

            return string.Empty;
        }

        /// <summary>
        /// With RecIdExt 0 it reads the same FIMEREGAPP value as GetProductSerialNumber. Otherwise
        /// it takes fld_011 from the FIMEREGEXT row whose Rec_Id equals RecIdExt, then applies the
        /// same four-character trim.
        /// </summary>
        private string GetUserSerialNumber(string productName, UserStudio user)
        {
            string sql;
            string info = string.Empty;

            OleDbConnection conn = new OleDbConnection(string.Format(strCnn, GetDbFileLiceses(), GetDbFileRegistry()));
            conn.Open();

            if (user.RecIdExt == 0)
                sql = "SELECT fld_008 as SERIAL_NUMBER FROM FIMEREGAPP WHERE fld_003 = '" + (user.Code_Ut.ToUpper().Contains("PROFI") ? "P" : "G") + "'";
            else
                sql = "SELECT fld_011 as SERIAL_NUMBER FROM FIMEREGEXT WHERE Rec_Id = " + user.RecIdExt.ToString();

            info = (string)new OleDbCommand(sql, conn).ExecuteScalar();
            conn.Close();

            if (!string.IsNullOrEmpty(info))
                return info.Substring(4);

            return string.Empty;
        }

        /// <summary>
        /// True when at least one FIMEREGAPP row for the user's letter code, chosen the same way as
        /// for the serial numbers, has the three fixed field values named in the query.
        /// </summary>
        private bool IsAbbonato(string productName, string user_code_ut)
        {
            OleDbConnection conn = new OleDbConnection(string.Format(strCnn, GetDbFileLiceses(), GetDbFileRegistry()));
            conn.Open();

            bool info = ((int)new OleDbCommand("SELECT Count(*) FROM FIMEREGAPP WHERE fld_003 = '" + (user_code_ut.ToUpper().Contains("PROFI") ? "P" : "G") + "' AND fld_012='1' AND fld_013='TEMP' AND fld_014='TEMP'", conn).ExecuteScalar() > 0);
            conn.Close();

            return info;
        }

        /// <summary>
        /// The dots in this custom format are literal, and Version drops the leading zeros, so year
        /// Y, month 3, day 5 gives Y.3.5.
        /// </summary>
        private Version ComposeComponentVersion(DateTime versiondate)
        {
            return new Version(versiondate.ToString("yyyy.MM.dd"));
        }

        /// <summary>
        /// A string that fails to parse with the current culture gives 0.0.0, and so does one that
        /// parses to DateTime.MinValue.
        /// </summary>
        private Version ComposeComponentVersion(string versiondate)
        {
            DateTime data = new DateTime();
            Version minversion = new Version(0, 0, 0);

            DateTime.TryParse(versiondate, out data);

            if (data != DateTime.MinValue)
                minversion = ComposeComponentVersion(data);

            return minversion;
        }

        /// <summary>
        /// Returns the workgroup file that fills {1} in every connection string built here.
        /// </summary>
        private string GetDbFileRegistry()
        {
            string path = GetRegistryInfo("Path Registry");

            // A bare drive such as "D:" gets a backslash, so Combine gives "D:\Melredex.mdw" and
            // not a drive-relative path.
            if (path.EndsWith(":"))
                path = path + "\\";
            
            // path dalla chiave di registro a sogggettiva
            path = Path.Combine(path, "Melredex.mdw");

            return path;
        }

        private string GetDbFileAccounts()
        {
            // The accounts database holding the UTENTI and SETTINGS tables used by ReadFromDB and
            // SetUserLicense.
            return Path.Combine(GetRegistryInfo("Path Archivi Base"), "PROFB000.mdb");
        }

        private string GetDbFileFIMP()
        {
            return Path.Combine(GetRegistryInfo("Path Archivi Personalizzazione"), "FIMP0001.mdb");
        }

        /// <summary>
        /// The licenses database sits in the same folder as the workgroup file, with the same
        /// bare-drive handling.
        /// </summary>
        private string GetDbFileLiceses()
        {
            string path = GetRegistryInfo("Path Registry");

            if (path.EndsWith(":"))
                path = path + "\\";

            // path dalla chiave di registro a sogggettiva
            path = Path.Combine(path, "MelredexReg.mdb");

            return path;
        }

        /// <summary>
        /// Unlike the other paths, this folder is read from a fixed other product's key instead of
        /// productName's key.
        /// </summary>
        private string GetDbFileBancheDati()
        {
            string path = GetRegistryInfo("Path Archivi", "Arcobaleno");
            
            if (path.EndsWith(":"))
                path = path + "\\";

            path = Path.Combine(path, "ArcoB000.mdb");

            return path;        
        }

        /// <summary>
        /// Reads a date string from the same other product's key. A missing value arrives as an
        /// empty string, fails to parse and so gives 0.0.0.
        /// </summary>
        private Version GetDataFileObbligatori()
        {
            string data = GetRegistryInfo("File Obbligatori", "Arcobaleno");
            Version minversion = new Version();

            minversion = ComposeComponentVersion(data);

            return minversion;
        }

        /// <summary>
        /// A database null gives default(T): null for string, 0 for int, false for bool,
        /// DateTime.MinValue for DateTime and Guid.Empty for Guid. Otherwise the value is unboxed,
        /// so T must match the column's exact type; an Int16 value read as int throws
        /// InvalidCastException.
        /// </summary>
        private T ReadValue<T>(OleDbDataReader reader, string fieldName)
        {
            int index = reader.GetOrdinal(fieldName);
                    
            if (reader.IsDBNull(index))
                return default(T);
            else
                return (T)reader.GetValue(index);
        }

        /// <summary>
        /// OLE DB binds ? placeholders by position, so the parameters must come in the order the
        /// placeholders appear in the SQL. A null parameter is sent as an empty string.
        /// </summary>
        private OleDbCommand CreateCommand(string sql, OleDbConnection conn, params object[] parameters)
        {
            OleDbCommand comm = new OleDbCommand(sql, conn);

            foreach (object parameter in parameters)
                comm.Parameters.AddWithValue("?", parameter ?? string.Empty);

            return comm;
        }
    }
}
