/*
 * Implements the provider interface for a product that keeps settings in the registry and its
 * users in a table reached over ODBC. RetreiveUser combines a database row with registry values:
 * the region, a serial number and a license string stored per fiscal code. SetUserLicense writes
 * that license string back in the same three-part form. The setup agreement can be read from the
 * registry but not written, no components are reported and update notices are ignored.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Data.Odbc;
using System.Globalization;

namespace StudioLiveUpdate
{
    class PhronesisProvider : IAISProvider
    {
        
        /// <summary>
        /// Current-user key holding the application folder, the data folder and the region values.
        /// </summary>
        private const string HKCU_PATH = "software\\cgmitalia\\phronesis";
        /// <summary>
        /// Local-machine root under which the HDA and License subkeys are opened.
        /// </summary>
        private const string HKLM_PATH = "software\\valvivex\\phronesis";

        /// <summary>
        /// Parses the FileVersion string of the executable found in the folder given by the current
        /// user's path value, so that string must hold two to four numeric parts.
        /// </summary>
        public Version GetProductVersion()
        {
            return new Version(FileVersionInfo.GetVersionInfo(Path.Combine((string)Registry.CurrentUser.OpenSubKey(HKCU_PATH).GetValue("path", string.Empty), "phw.exe")).FileVersion);
        }

        /// <summary>
        /// An empty userID skips the database, leaving a user with only region and serial number
        /// filled in. A code with no row in tabadm gives null.
        /// </summary>
        public AISUser RetreiveUser(string userID)
        {
            AISUser user = new AISUser();
            //Fetch Physician DB path
            RegistryKey hkcu_phr = Registry.CurrentUser.OpenSubKey(HKCU_PATH);
            // Used as the ODBC catalog, meaning the folder the table is read from.
            object dbPath = hkcu_phr.GetValue("pathArchivi", string.Empty);

            if (!string.IsNullOrEmpty(userID))
            {
                using (OdbcConnection oc = new OdbcConnection("DRIVER={DBISAM 4 ODBC Driver};ConnectionType=Local;CatalogName=" + dbPath + ";TablePassword1=YOUR_TABLE_PASSWORD"))
                {
                    oc.Open();

                    OdbcCommand o_cmd = new OdbcCommand("SELECT * FROM tabadm WHERE codice = ?", oc);
                    // userID must be numeric: Convert.ToInt32 throws FormatException for other
                    // text after the connection opens but before the query runs.
                    o_cmd.Parameters.AddWithValue("?", Convert.ToInt32(userID));
                    OdbcDataReader dr = o_cmd.ExecuteReader();
                    if (dr.Read())
                    {
                        user.Id = dr.GetInt32(dr.GetOrdinal("codice"));
                        user.UID = new Guid(dr.GetString(dr.GetOrdinal("idrowguid")));
                        user.FirstName = dr.GetString(dr.GetOrdinal("nome"));
                        user.LastName = dr.GetString(dr.GetOrdinal("cognome"));
                        user.FiscalCode = dr.GetString(dr.GetOrdinal("codfis"));
                        user.CodeASL = dr.GetString(dr.GetOrdinal("asl"));

                        // Codes 0 and 1 both map to Physician, 2 maps to Substitute, and every
                        // other value maps to Secretary.
                        switch (dr.GetInt16(dr.GetOrdinal("tipo")))
                        {
                            case 0:
                            case 1:
                                user.Type = UserType.Physician;
                                break;
                            case 2:
                                user.Type = UserType.Substitute;
                                break;
                            default:
                                user.Type = UserType.Secretary;
                                break;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            
            // The region is filled for every returned user, whether the database was queried or
            // skipped.
            user.CodeRegion = hkcu_phr.GetValue("Regione", string.Empty).ToString();

            user.License = new UserLicense();
            RegistryKey hkh_hda = Registry.LocalMachine.OpenSubKey(HKLM_PATH + @"\HDA");
            user.License.ProductSerialNumber = (string)hkh_hda.GetValue("SerialNumber", string.Empty);

            // Without a fiscal code, as happens when userID is empty, the agreement fields are
            // left as UserLicense sets them.
            if (!string.IsNullOrEmpty(user.FiscalCode))
            {
                RegistryKey hklm_phr = Registry.LocalMachine.OpenSubKey(HKLM_PATH + @"\License");
                string info_to_split = (string)hklm_phr.GetValue(user.FiscalCode, string.Empty);

                // The value has the form version|yyyyMMddHHmmss|product version, as SetUserLicense
                // writes it, for example "1.2|" then fourteen digits then "|3.4.5". A missing
                // value becomes an empty string, which splits into one item and falls to the
                // defaults.
                string[] info = info_to_split.Split('|');
                if (info.Length == 3)
                {
                    user.License.Agreement.Version = new Version(info[0]);
                    user.License.Agreement.AcceptanceDate = DateTime.ParseExact(info[1], "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                    user.License.Agreement.ProductVersion = new Version(info[2]);
                }
                else
                {
                    // Used whenever the stored value does not split into exactly three parts; the
                    // product version becomes 0.0.
                    user.License.Agreement.Version = new Version("0.0.0");
                    user.License.Agreement.AcceptanceDate = DateTime.MinValue;
                    user.License.Agreement.ProductVersion = new Version();
                }
            }
            return user;
        }

        /// <summary>
        /// Writes the same three-part string that RetreiveUser parses, keyed by fiscal code under
        /// the License subkey opened for writing.
        /// </summary>
        public void SetUserLicense(AISUser user)
        {
            string info = user.License.Agreement.Version.ToString() + "|" + user.License.Agreement.AcceptanceDate.ToString("yyyyMMddHHmmss") + "|" + user.License.Agreement.ProductVersion.ToString();
            RegistryKey hkh_phr = Registry.LocalMachine.OpenSubKey(HKLM_PATH + @"\License", true);
            hkh_phr.SetValue(user.FiscalCode, info); 
        }

        public void SetSetupAgreement(AgreementInfo info)
        {
            // non supportato in questo prodotto
            throw new NotSupportedException();
        }

        /// <summary>
        /// A missing Version value gives 0.0.0. A missing or malformed AgreeDate makes ParseExact
        /// throw, which is caught and gives DateTime.MinValue.
        /// </summary>
        public AgreementInfo GetSetupAgreement()
        {
            AgreementInfo info = new AgreementInfo();

            RegistryKey hklm_phr = Registry.LocalMachine.OpenSubKey(HKLM_PATH + @"\License");
            info.Version = new Version((string)hklm_phr.GetValue("Version", "0.0.0"));

            try
            {
                info.AcceptanceDate = DateTime.ParseExact((string)hklm_phr.GetValue("AgreeDate", string.Empty), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                info.AcceptanceDate = DateTime.MinValue;
            }

            info.ProductVersion = GetProductVersion();

            return info;
        }

        public string ProductFullCode
        {
            get 
            {
                return "Phronesis";
            }
        }

        public void UpdateAvailable(UpdateStatus state)
        {
            // non implementato in questo prodotto
        }

        /// <summary>
        /// Always returns an empty dictionary, so this product reports no component versions.
        /// </summary>
        public Dictionary<string, Version> GetComponents()
        {
            // Restitusice un dictionary con come chiave il codice del componente come concordato anche con il Prodotto
            Dictionary<string, Version> components = new Dictionary<string, Version>();

            return components;
        }
    }
}
