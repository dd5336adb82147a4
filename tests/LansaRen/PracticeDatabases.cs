using System;
using System.IO;
using LansaRen;
using Microsoft.Win32;
using Mono.Data.Sqlite;

namespace Backend.Tests.LansaRen
{
    /// <summary>
    /// The COM class as the practice program calls it, on the practice's databases made from the
    /// shipped schema afresh for each test, in a folder the registry points at. The folder stays the
    /// same, as Mono keeps a key read once (as the code reads it, with a trailing backslash).
    /// </summary>
    public abstract class PracticeDatabases : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "lansaren-tests");
        protected readonly string app, medico;
        protected readonly Serializer serializer = new Serializer();

        protected PracticeDatabases()
        {
            app = Path.Combine(root, "app");
            medico = Path.Combine(root, "medico");
            if (Directory.Exists(root)) Directory.Delete(root, true);
            Directory.CreateDirectory(Path.Combine(app, "Log"));
            Directory.CreateDirectory(medico);
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\VALVIVEX\VENERE"))
                key.SetValue("Path Applicativo", app);
            using (var key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\VB and VBA Program Settings\Venere\Ambiente"))
                key.SetValue("VENERE_PATH", medico);
            foreach (string db in new[] { "Data3", "Data5", "Ven_Work" })
                Sql(app, db, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db", db + ".sql")));
            Sql(medico, "Venere", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "db", "Venere.sql")));
        }

        /// <summary>Doctor 1, of region 16 and ASL 101.</summary>
        protected void Doctor()
        {
            Sql(app, "Data3", "INSERT INTO UTENTE VALUES (1,0,0,'','ROSSI MARIO','RSSMRA60A01H501U',16,'101','123456','','','')");
        }

        /// <summary>Patient 10 of doctor 1, of Bari.</summary>
        protected void Patient()
        {
            Sql(medico, "Venere", "INSERT INTO ARCHIVIO VALUES (10,'VERDI','ANNA','F','1980-05-04 00:00:00','2001-02-03 00:00:00','','ASL BARI',0,'VIA ROMA 1','BARI','BA','70100'); " +
                                  "INSERT INTO INF_GEN VALUES (10,'VRDNNA80E44A662Z','BARI',NULL,'','080555','','','2','3','12'); " +
                                  "INSERT INTO PAZIENTI VALUES (10,0,'VIA ROMA','1','BA','BARI','70100')");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        internal static void Sql(string folder, string db, string sql)
        {
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(folder, db + ".mdb")))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
