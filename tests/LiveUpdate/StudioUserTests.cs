using System;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using Backend.Tests.LansaRen;
using Mono.Data.Sqlite;
using Xunit;

namespace Backend.Tests.LiveUpdate
{
    /// <summary>
    /// Login and component checks with a user, on the practice databases made from the shipped
    /// schemas in the service's folder, which the registry points at (in the same AppDomain as the
    /// other jobs: Mono's WinForms starts once per process).
    /// </summary>
    public partial class StudioLiveUpdateTests : IDisposable
    {
        /// <summary>
        /// Set by Phronesis() and read by Dispose. It starts false because xUnit makes a new
        /// instance for each fact.
        /// </summary>
        private bool phronesis;
        private readonly string schemas = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../006_StudioLiveUpdate/db/");

        private void Database(string folder, string db, string rows)
        {
            Directory.CreateDirectory(folder);
            // Removing the old file makes the schema script run on a new database rather than on
            // tables left by an earlier fact.
            File.Delete(Path.Combine(folder, db + ".mdb"));
            // The fact's rows are appended after the schema script, so they are inserted once its
            // tables exist.
            PracticeDatabases.Sql(folder, db, File.ReadAllText(schemas + db + ".sql") + rows);
        }

        private void Profim()
        {
            Forget();
            // Points every path value of both products at the service folder, where the databases
            // below are built.
            foreach (string product in new[] { "Infantia", "Profim2000" })
                foreach (string path in new[] { "Path Archivi Base", "Path Registry", "Path Archivi Personalizzazione" })
                    program.Set(@"SOFTWARE\Melredex\" + product, path, service.Folder);
            // PROF01 has ASL 058091 and a stored licence 1.0 for product version 3.0.0.200101.
            // PROFI02 has no ASL and no licence.
            Database(service.Folder, "PROFB000", "INSERT INTO UTENTI VALUES (1, 0, '6f9619ff-8b86-d011-b42d-00c04fc964ff', 'PROF01', '0', 'MARIO', 'ROSSI', 'RSSMRA60A01H501U', '12', NULL, '058091');" +
                "INSERT INTO UTENTI VALUES (2, 0, '6f9619ff-8b86-d011-b42d-00c04fc964fe', 'PROFI02', '0', 'ANNA', 'BIANCHI', 'BNCNNA70A41H501X', '12', NULL, NULL);" +
                "INSERT INTO SETTINGS VALUES ('PROF01.0', 'Licensing', 'LicenseVersion', '1.0'), ('PROF01.0', 'Licensing', 'LicenseProductVersion', '3.0.0.200101');");
            Database(service.Folder, "MelredexReg", "INSERT INTO FIMEREGAPP VALUES ('G', 'SNG-000123', NULL, NULL, NULL);");
            Database(service.Folder, "FIMP0001", "INSERT INTO ASLREGION VALUES ('058091', '120101');");
        }

        private void Forget()
        {
            // File.Delete does not fail on a missing file, so this also works before anything has
            // been sent.
            foreach (string file in new[] { "licenses.txt", "checks.txt" })
                File.Delete(Path.Combine(service.Folder, file));
        }

        private string[] Sent(string file) => File.Exists(Path.Combine(service.Folder, file)) ? File.ReadAllLines(Path.Combine(service.Folder, file)) : new string[0];

        [Fact]
        public void LoginSendsANewerLicenceOnceAndStoresIt()
        {
            Profim();
            // Two logins for PROF01, an unknown user and a login with no product code yield a
            // single licence submission at 435.
            Assert.True(program.LiveUpdate("-a:2.1,PRO", "-l:PROF01,PRO", "-l:PROF01,PRO", "-l:NOBODY,PRO", "-a:2.1,INF", "-l:PROFI02"));

            string sent = Assert.Single(Sent("licenses.txt"));
            Assert.StartsWith("Submitted", sent);
            Assert.Contains("\"ProductCustomerId\":\"pro:customers:000123; ext:customers:000123\",\"ProductUserId\":\"pro:users:RSSMRA60A01H501U\"", sent);
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(service.Folder, "PROFB000.mdb")))
            {
                connection.Open();
                // LicenseDate is left out because it holds the time of the run. The ascending
                // order puts LicenseProductVersion first, and DESC at 443 puts LicenseVersion
                // first.
                var command = new SqliteCommand("SELECT sChiave || '=' || sValore FROM SETTINGS WHERE sCodUtente = 'PROF01.0' AND sChiave <> 'LicenseDate' ORDER BY sChiave", connection);
                // The stored product version is 3.4.0 plus the executable's write date as yyMMdd,
                // for example 3.4.0.240314.
                Assert.Equal("LicenseProductVersion=3.4.0." + File.GetLastWriteTime(Path.Combine(service.Folder, "Profim2000.exe")).ToString("yyMMdd"), command.ExecuteScalar());
                command.CommandText += " DESC";
                Assert.Equal("LicenseVersion=2.1", command.ExecuteScalar());
            }
        }

        [Fact]
        public void LoginAfterACheckReadsTheAgreementNotYetAccepted()
        {
            Profim();
            // Deleting the setup key removes the accepted agreement, so the login after a check
            // sends LicenseVersion 0.0.0.
            program.Delete(@"SOFTWARE\Melredex\SetupData\Profim2000");
            Assert.True(program.LiveUpdate("-c:PRO"));
            Assert.True(program.LiveUpdate("-l:PROF01,PRO"));
            Assert.Contains("\"LicenseVersion\":\"0.0.0\"", Assert.Single(Sent("licenses.txt")));
        }

        [Fact]
        public void VenereLoginStoresTheLicenceInTheRegistry()
        {
            Forget();
            string medico = Path.Combine(service.Folder, "medico7");
            File.Copy(Path.Combine(service.Folder, "Profim2000.exe"), Path.Combine(service.Folder, "venere.exe"), true);
            // The work folder is read from HKCU, the agreement and the stored licence from HKLM.
            program.Set(@"software\VB and VBA Program Settings\Venere\Ambiente", "VENERE_WORK", service.Folder, true);
            program.Set(@"software\valvivex\venere", "VersionAgree", "2.1");
            program.Set(@"software\valvivex\venere\License", "user_7", "1.0|20240101120000|3.0.0.200101");
            // Medici_Gruppo maps user 7 to the medico7 folder.
            Database(service.Folder, "utenti", "INSERT INTO Medici_Gruppo VALUES (7, '" + medico + "', '6f9619ff-8b86-d011-b42d-00c04fc964fd');");
            Database(medico, "utenti", "INSERT INTO Medico VALUES (7, 'LUCA', 'VERDI', NULL, 'VRDLCU65B02F205Z', 101);");
            // Without the physician's venere.mdb there is no user to log in.
            File.Delete(Path.Combine(medico, "venere.mdb"));
            // Without a user the login still returns true but sends nothing.
            Assert.True(program.LiveUpdate("-l:7,VEN"));
            Assert.Empty(Sent("licenses.txt"));
            Database(medico, "venere", "INSERT INTO Regioni VALUES ('120', 'X');");

            // Of two logins, only the first sends a licence; the second finds 2.1 already stored.
            Assert.True(program.LiveUpdate("-l:7,VEN", "-l:7,VEN"));
            Assert.Contains("\"ProductUserId\":\"ven:users:VRDLCU65B02F205Z\"", Assert.Single(Sent("licenses.txt")));
            Assert.StartsWith("2.1|", (string)program.Get(@"software\valvivex\venere\License", "user_7"));
        }

        [Fact]
        public void ComponentCheckCarriesTheUsersRegionAndAsl()
        {
            Profim();
            Phronesis();
            Assert.True(program.LiveUpdate("-c:PRO,CODICE_UTENTE=PROF01,BDPF=2026.1.1"));
            Assert.True(program.LiveUpdate("-c:PHW,CODICE_UTENTE=1,BDPF=2026.1.1"));
            Assert.True(program.LiveUpdate("-c:PHW,CODICE_UTENTE=,BDPF=2026.1.1"));

            string[] checks = Sent("checks.txt");
            Assert.Equal(3, checks.Length);
            Assert.Contains("\"ProductCode\":\"PROFIM_BDPF\",\"ProductVersion\":\"2026.1.1\"", checks[0]);
            Assert.Contains("\"ProductCode\":\"PHRONESIS_BDPF\",\"ProductVersion\":\"2026.1.1\"", checks[1]);
            Assert.All(checks.Take(2), check => Assert.Contains("\"Parameters\":[{\"Name\":\"Regione\",\"Value\":\"120\"},{\"Name\":\"ASL\",\"Value\":\"101\"}]", check));
            Assert.Contains("\"Parameters\":[{\"Name\":\"Regione\",\"Value\":\"120\"}]}", checks[2]);
        }

        /// <summary>
        /// Phronesis' tabadm is made through its ODBC driver, the PostgreSQL of .ci/run.
        /// </summary>
        private void Phronesis()
        {
            // Set first, so Dispose cleans up even when the setup below fails part way through.
            phronesis = true;
            Forget();
            File.Copy(Path.Combine(service.Folder, "Profim2000.exe"), Path.Combine(service.Folder, "phw.exe"), true);
            foreach (string name in new[] { "path", "pathArchivi" })
                program.Set(@"software\cgmitalia\phronesis", name, service.Folder, true);
            program.Set(@"software\cgmitalia\phronesis", "Regione", "120", true);
            program.Set(@"software\valvivex\phronesis\HDA", "SerialNumber", "PHW-000789");
            program.Set(@"software\valvivex\phronesis\License", "Version", "2.1");
            program.Set(@"software\valvivex\phronesis\License", "AgreeDate", "20260301100000");
            // The licence is stored under physician 1's fiscal code with version 1.0.
            program.Set(@"software\valvivex\phronesis\License", "NREGLI75C43H501K", "1.0|20240101120000|3.0.0.0");
            using (var connection = new OdbcConnection("DRIVER={DBISAM 4 ODBC Driver}"))
            {
                connection.Open();
                // A tabadm left by an aborted run would otherwise stop the schema script.
                new OdbcCommand("DROP TABLE IF EXISTS tabadm", connection).ExecuteNonQuery();
                // Physician 2 has 3 in the last column and physician 1 has 0; only physician 1's
                // licence is sent at 546.
                new OdbcCommand(File.ReadAllText(schemas + "tabadm.sql") + "INSERT INTO tabadm VALUES (1, '6f9619ff-8b86-d011-b42d-00c04fc964fc', 'GIULIA', 'NERI', 'NREGLI75C43H501K', '101', 0)," +
                    " (2, '6f9619ff-8b86-d011-b42d-00c04fc964fb', 'PAOLA', 'GIALLI', 'GLLPLA80D44H501L', '101', 3);", connection).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes what Phronesis() added: tabadm and the registry values.
        /// </summary>
        public void Dispose()
        {
            if (!phronesis)
                return;
            using (var connection = new OdbcConnection("DRIVER={DBISAM 4 ODBC Driver}"))
            {
                connection.Open();
                new OdbcCommand("DROP TABLE tabadm", connection).ExecuteNonQuery();
            }
            // These three values were written under HKCU, hence currentUser true.
            foreach (string name in new[] { "path", "pathArchivi", "Regione" })
                program.Delete(@"software\cgmitalia\phronesis", name, true);
            program.Delete(@"software\valvivex\phronesis\HDA", "SerialNumber");
            foreach (string name in new[] { "Version", "AgreeDate", "NREGLI75C43H501K" })
                program.Delete(@"software\valvivex\phronesis\License", name);
        }

        [Fact]
        public void PhronesisLoginStoresAPhysiciansLicenceUnderTheFiscalCode()
        {
            Phronesis();
            // Two logins for physician 1, one for physician 2 and one for an unknown id produce a
            // single submission.
            Assert.True(program.LiveUpdate("-l:1,PHW", "-l:1,PHW", "-l:2,PHW", "-l:99,PHW"));

            Assert.Contains("\"ProductCustomerId\":\"phw:customers:PHW-000789\",\"ProductUserId\":\"phw:users:NREGLI75C43H501K\"", Assert.Single(Sent("licenses.txt")));
            // The stored value joins the License Version 2.1, its AgreeDate and the executable's
            // full file version.
            Assert.Equal("2.1|20260301100000|3.4.5.0", program.Get(@"software\valvivex\phronesis\License", "NREGLI75C43H501K"));
        }
    }
}
