/*
 * Builds OLE DB connections to Jet .mdb databases and runs commands on them, and also provides
 * logging, data-reader helpers and INI-file access. GetConnectionPath turns each database kind in
 * TipoDbVenere into a folder, reading the registry on every call, and GetRepositoryName turns it
 * into a file name. GetConnectionString then adds the credentials from Melredex32 and the
 * MELREDEX.MDW workgroup file. ExecuteReader, ExecuteScalar and ExecuteNonQuery each open a
 * connection per call, and only ExecuteReader leaves it open, tied to the returned reader.
 * Failures go to ErrorLogger, which appends to a daily file in the Log folder under the
 * application path and overwrites the shared FolderDB field.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Data.OleDb;
using System.IO;
using Microsoft.Win32;
using System.Threading;
using System.Runtime.InteropServices;

namespace LansaRen.DALVenere
{
    internal static class Utils
    {
        /// <summary>
        /// Database kinds: GetConnectionPath gives each a folder and GetRepositoryName a file name,
        /// and the tipo overloads of GetConnectionString and OpenConnection combine that pair.
        /// </summary>
        internal enum TipoDbVenere
        {
            VDB_VENERE,
            VDB_VENWORK,
            Data5,
            Data3,
            VDB_VEN_REGIONI,
            VDB_PERSONALIZZAZIONI,
            VDB_UTENTI_MDG,
            VDB_UTENTI_SERVER,
            VDB_UTENTI_CHIAVE,
            VDB_VENTEMP
        }

        /// <summary>
        /// Event type of a prescription (EVENTI_RICETTA.Id_TipoEvento); the first of each kind is
        /// the SSN one (CodificheCC.DecodificaPrescrizioneSSN).
        /// </summary>
        internal enum TipoRicetta
        {
            Farmaceutica = 1,
            PrestazioneSpecialisticaZ1 = 4,
            PrestazioneSpecialisticaZ2 = 5,
            PrestazioneSpecialisticaZ3 = 6,
            PrestazioniOds1 = 7,
            PrestazioniOds2 = 8,
            PrestazioniOds3 = 9,
            PrestazioneSpecialistica1 = 10,
            PrestazioneSpecialistica2 = 11,
            PrestazioneSpecialistica3 = 12,
            PrestazioneSpecialistica = 13,
            PrestazioneFarmaceutica = 15,
            RicoveroNuova = 17
        }

        /// <summary>
        /// Kind of INPS visit (CertificatiINPS.ID_TIPO_VISITA_INPS).
        /// </summary>
        internal enum VisitaType
        {
            Ambulatoriale = 1,
            Domiciliare = 2,
            AmbulatorialeSpecialistica = 3
        }

        /// <summary>
        /// How a prescription came about (EVENTI_RICETTA.Id_FlagTipoPrescrizione); 0 is a suggested
        /// one.
        /// </summary>
        internal enum TipoComWeb
        {
            Proattivo = 1
        }

        /// <summary>
        /// State of a problem (problems.stato_probl).
        /// </summary>
        internal enum StatoProblema
        {
            Chiuso = 2
        }

        /// <summary>
        /// Composite-format placeholders: {0} is the password, {1} the user ID, {2} the .mdb path
        /// used as Data Source and {3} the workgroup (system database) file, filled in that order
        /// by GetConnectionString.
        /// </summary>
        const string BaseConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Password={0};Persist Security Info=True;User ID={1};Data Source={2};Jet OLEDB:System database={3}";
        /// <summary>
        /// Equals DateTime.FromOADate(0), the zero point of VB6 and OLE Automation dates.
        /// </summary>
        internal static DateTime MinDateVB6 = new DateTime(1899, 12, 30);

        internal static int IdMedico = 0;
        /// <summary>
        /// Application folder as last read by ErrorLogger, Logger or LoggerXML; each of them
        /// rewrites it from the registry before using it, so an old value here is not what they log
        /// to.
        /// </summary>
        internal static string FolderDB = "";
        internal static string FolderDBUser = "";
        #region -------------------- Connessioni --------------------
        /// <summary>
        /// Builds the connection string for a full database file path. The workgroup file
        /// MELREDEX.MDW is always taken from the application path under HKLM, so a missing key or
        /// value throws here.
        /// </summary>
        static internal string GetConnectionString(string percorsoCompleto)
        {
            string patAppl = null;
            RegistryKey rkLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE\\VALVIVEX\\VENERE");
            patAppl = CheckPath(rkLocalMachine.GetValue("Path Applicativo").ToString());
            rkLocalMachine.Close();

            // Example: with the application path C:\Venere and a database path D:\Dati\Venere.mdb,
            // Data Source is D:\Dati\Venere.mdb and the system database is C:\Venere\MELREDEX.MDW.
            string connString = string.Format(BaseConnectionString, Melredex32.GetPassword(), Melredex32.GetUserName(), percorsoCompleto, System.IO.Path.Combine(patAppl, "MELREDEX.MDW"));

            Thread.Sleep(5);

            return connString;
        }

        /// <summary>
        /// Returns null when either part is the empty string; a null part passes the check and
        /// makes Path.Combine throw ArgumentNullException.
        /// </summary>
        static internal string GetConnectionString(string percorso, string archivio)
        {
            if (percorso != "" && archivio != "")
            {
                string fullpath = string.Empty;
                fullpath = System.IO.Path.Combine(percorso, archivio);
                return GetConnectionString(fullpath);
            }
            else
                return null;
        }

        /// <summary>
        /// Unlike OpenConnection(tipo), this overload does not return null for kinds with no
        /// mapping: for VDB_UTENTI_SERVER both parts are empty, and the result is a connection
        /// string with an empty Data Source.
        /// </summary>
        static internal string GetConnectionString(TipoDbVenere tipo)
        {
            string fullpath = string.Empty;
            fullpath = System.IO.Path.Combine(GetConnectionPath(tipo), GetRepositoryName(tipo));
            return GetConnectionString(fullpath);
        }

        static internal string GetConnectionString(TipoDbVenere tipo, string userEntityKey)
        {
            string fullpath = string.Empty;
            fullpath = System.IO.Path.Combine(GetConnectionPath(tipo), GetRepositoryName(tipo));
            return GetConnectionString(fullpath);
        }

        /// <summary>
        /// Opens and returns a live connection that the caller owns and must close; a failure to
        /// open is not caught here and reaches the caller.
        /// </summary>
        static internal IDbConnection OpenConnection(string percorsoCompleto)
        {
            string connectionString = GetConnectionString(percorsoCompleto);
            IDbConnection connection = new OleDbConnection(connectionString);
            connection.Open();

            return connection;
        }

        /// <summary>
        /// Returns null without opening anything when either part is empty. Tipo values with no
        /// path or name mapping produce empty strings and so end up here.
        /// </summary>
        static internal IDbConnection OpenConnection(string percorso, string archivio)
        {
            if (percorso != "" && archivio != "")
            {
                string fullpath = string.Empty;
                fullpath = System.IO.Path.Combine(percorso, archivio);

                return OpenConnection(fullpath);
            }
            else
                return null;
        }

        /// <summary>
        /// For VDB_VENERE the folder comes from HKCU, so the database opened depends on the Windows
        /// user running the process.
        /// </summary>
        static internal IDbConnection OpenConnection(TipoDbVenere tipo)
        {
            return OpenConnection(GetConnectionPath(tipo), GetRepositoryName(tipo));
        }

        /// <summary>
        /// Reads the server archive folder from the PERCORSO column of the MEDICI_GRUPPO row with
        /// ordine = 0, taken from the database at the application path. Returns an empty string
        /// when there is no such row or the query fails.
        /// </summary>
        static internal string GetPathArchiviServer()
        {
            string patAppl = null;
            string srcPath = string.Empty;

            RegistryKey rkLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE\\VALVIVEX\\VENERE");
            patAppl = CheckPath(rkLocalMachine.GetValue("Path Applicativo").ToString());
            rkLocalMachine.Close();

            IDataReader reader = null;
            string query = "SELECT * FROM MEDICI_GRUPPO where (ordine = 0)";

            // ExecuteReader returns null (and logs) when the query fails. Closing the reader also
            // closes its connection, because of CloseConnection.
            reader = ExecuteReader(query, GetConnectionString(patAppl), null);
            // Only the first row is read; with no ORDER BY, if several rows have ordine = 0 the
            // one returned first is used.
            if (reader != null && reader.Read())
            {
                // A DBNull PERCORSO comes back as an empty string through
                // GetValueOrDefault<string>.
                srcPath = reader.GetValueOrDefault<string>("PERCORSO");
            }
            CloseReader(reader);

            return srcPath;
        }

        /// <summary>
        /// Reads the doctor's archive folder from VENERE_PATH under the current user's VB and VBA
        /// settings key; a missing key or value throws NullReferenceException.
        /// </summary>
        static internal string GetPathArchiviMedico()
        {
            string patAppl = string.Empty;
            RegistryKey rkCurrentUser = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\VB and VBA Program Settings\Venere\Ambiente\");
            patAppl = CheckPath(rkCurrentUser.GetValue("VENERE_PATH").ToString());
            rkCurrentUser.Close();

            return patAppl;
        }

        /// <summary>
        /// Adds a backslash to a bare drive, so D: becomes D:\; without it Path.Combine("D:",
        /// "Venere.mdb") would give the drive-relative D:Venere.mdb. Any other path, with or
        /// without a trailing separator, is returned unchanged, and a null path throws.
        /// </summary>
        static internal string CheckPath(string path)
        {
            return path.EndsWith(":") ? path + "\\" : path;
        }

        /// <summary>
        /// Maps each database kind to its folder. VDB_UTENTI_SERVER has no case and gets an empty
        /// string.
        /// </summary>
        static internal string GetConnectionPath(TipoDbVenere tipo)
        {
            string patAppl = null;
            string returnPath = string.Empty;

            // The application folder is read from HKLM on every call, so a registry change takes
            // effect without a restart; a missing key or value throws NullReferenceException.
            RegistryKey rkLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE\\VALVIVEX\\VENERE");
            patAppl = CheckPath(rkLocalMachine.GetValue("Path Applicativo").ToString());
            rkLocalMachine.Close();

            switch (tipo)
            {
                case TipoDbVenere.VDB_VENWORK:
                    returnPath = patAppl;
                    break;
                case TipoDbVenere.VDB_UTENTI_MDG:
                    returnPath = patAppl;
                    break;
                // Needs a database round trip: GetPathArchiviServer queries MEDICI_GRUPPO and
                // yields an empty string on failure, which makes OpenConnection return null.
                case TipoDbVenere.VDB_UTENTI_CHIAVE:
                    string pathArchiviServer = string.Empty;
                    pathArchiviServer = GetPathArchiviServer();
                    returnPath = pathArchiviServer;
                    break;
                // The doctor's own folder comes from HKCU, not from the application path.
                case TipoDbVenere.VDB_VENERE:
                    string pathArchiviMedico = string.Empty;
                    pathArchiviMedico = GetPathArchiviMedico();
                    returnPath = pathArchiviMedico;
                    break;
                case TipoDbVenere.VDB_VENTEMP:
                    returnPath = patAppl;
                    break;
                case TipoDbVenere.VDB_VEN_REGIONI:
                    // The folder only: GetRepositoryName gives Venere.mdb.
                    returnPath = patAppl;
                    break;
                case TipoDbVenere.VDB_PERSONALIZZAZIONI:
                case TipoDbVenere.Data3:
                case TipoDbVenere.Data5:
                    returnPath = patAppl;
                    break;
            }
            return returnPath;
        }

        /// <summary>
        /// Venere.mdb is named for three kinds that differ only in folder: VDB_VENERE in the
        /// doctor's folder, VDB_UTENTI_CHIAVE in the server archive folder and VDB_VEN_REGIONI in
        /// the application folder. VDB_UTENTI_MDG and VDB_PERSONALIZZAZIONI both resolve to
        /// Utenti.mdb in the application folder.
        /// </summary>
        static internal string GetRepositoryName(TipoDbVenere tipo)
        {
            string returnName = string.Empty;

            switch (tipo)
            {
                case TipoDbVenere.VDB_VENWORK:
                    returnName = "Ven_Work.mdb";
                    break;
                case TipoDbVenere.VDB_UTENTI_MDG:
                    returnName = "Utenti.mdb";
                    break;
                case TipoDbVenere.VDB_UTENTI_CHIAVE:
                    returnName = "Venere.mdb";
                    break;
                case TipoDbVenere.VDB_VENERE:
                    returnName = "Venere.mdb";
                    break;
                case TipoDbVenere.VDB_VENTEMP:
                    returnName = "Ven_Temp.mdb";
                    break;
                case TipoDbVenere.VDB_VEN_REGIONI:
                    returnName = "Venere.mdb";
                    break;
                case TipoDbVenere.VDB_PERSONALIZZAZIONI:
                    returnName = "Utenti.mdb";
                    break;
                case TipoDbVenere.Data3:
                    returnName = "Data3.mdb";
                    break;
                case TipoDbVenere.Data5:
                    returnName = "Data5.mdb";
                    break;
            }

            return returnName;
        }
        #endregion-------------------- Connessioni --------------------
        #region -------------------- Regioni --------------------
        /// <summary>
        /// codSmi is not used; the region is the codreg of the row marked controllo = 'X' in the
        /// doctor's Venere.mdb. With no marked row, or if the query fails, ExecuteScalar returns
        /// null and the result is an empty string.
        /// </summary>
        static internal string GetCodiceRegioneMedico(int codSmi)
        {
            return Convert.ToString(ExecuteScalar("SELECT codreg FROM Regioni WHERE controllo = 'X'", GetConnectionString(TipoDbVenere.VDB_VENERE), null));
        }
        #endregion-------------------- Regioni --------------------

        /// <summary>
        /// Returns the HKLM application path after CheckPath, the same value the connection helpers
        /// read, and throws NullReferenceException if the key or value is missing.
        /// </summary>
        internal static string GetPercorsoVenere()
        {
            string patAppl = null;
            string returnPath = string.Empty;

            RegistryKey rkLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE\\VALVIVEX\\VENERE");
            patAppl = CheckPath(rkLocalMachine.GetValue("Path Applicativo").ToString());
            rkLocalMachine.Close();

            return patAppl;
        }

        #region -------------------- ADO Executes --------------------
        /// <summary>
        /// Utility di chiusura connessione DataReader
        /// </summary>
        /// <param name="reader"></param>
        public static void CloseReader(IDataReader reader)
        {
            // Accepts null, so it can follow ExecuteReader even when that returned null after a
            // failure; for readers from ExecuteReader, closing also closes their connection.
            if (reader != null && !reader.IsClosed)
                reader.Close();
        }

        /// <summary>
        /// Runs on a connection the caller supplies. On error it logs and returns null. Closing the
        /// reader leaves that connection open for the caller's next commands.
        /// </summary>
        static internal IDataReader ExecuteReaderStatic(System.Data.OleDb.OleDbConnection connection, string commandText, IList<IDbDataParameter> parameters)
        {
            IDataReader reader = null;

            try
            {
                // An empty command text throws inside the try, so it is logged and yields null,
                // unlike ExecuteScalar where the same check throws to the caller.
                if (String.IsNullOrEmpty(commandText)) throw new Exception();
                IDbCommand command = connection.CreateCommand();
                command.CommandText = commandText;
                if (parameters != null)
                {
                    foreach (IDbDataParameter p in parameters)
                        command.Parameters.Add(p);
                }

                // The caller owns the connection and closes it; callers close the reader (see
                // CloseReader) before the next command on it.
                reader = command.ExecuteReader();
            }
            catch (Exception ex)
            {
                ErrorLogger(ex);
            }

            return reader;
        }

        /// <summary>
        /// Opens its own connection and hands it to the returned reader, so callers must close the
        /// reader (CloseReader) or the connection stays open. Returns null and logs when the text
        /// is empty, the connection cannot open or the command fails.
        /// </summary>
        static internal IDataReader ExecuteReader(string commandText, string connectionString, IList<IDbDataParameter> parameters)
        {

            IDataReader reader = null;
            OleDbConnection conn = null;
            try
            {
                if (String.IsNullOrEmpty(commandText)) throw new Exception();
                conn = new OleDbConnection(connectionString);

                conn.Open();
                IDbCommand command = conn.CreateCommand();
                command.CommandText = commandText;
                if (parameters != null)
                {
                    foreach (IDbDataParameter p in parameters)
                        command.Parameters.Add(p);
                }

                // CloseConnection ties the connection's life to the reader; otherwise nothing
                // would close the connection opened above once this method returns.
                reader = command.ExecuteReader(CommandBehavior.CloseConnection);

            }
            catch (Exception ex)
            {
                // On failure no reader owns the connection, so it is closed here.
                if (conn != null)
                    conn.Close();
                ErrorLogger(ex);
            }
            return reader;
        }

        /// <summary>
        /// Opens and closes its own connection per call; the empty-text check runs before the try,
        /// so that case throws to the caller instead of returning a logged null.
        /// </summary>
        static internal object ExecuteScalar(string commandText, string connectionString, IList<IDbDataParameter> parameters)
        {
            if (String.IsNullOrEmpty(commandText)) throw new Exception();

            object returnValue = null;

            OleDbConnection conn = new OleDbConnection(connectionString);
            IDbCommand cmd = conn.CreateCommand();
            cmd.CommandText = commandText;
            if (parameters != null)
            {
                foreach (IDbDataParameter p in parameters)
                    cmd.Parameters.Add(p);
            }
            try
            {
                conn.Open();
                // Gives the first column of the first row: null when there are no rows,
                // DBNull.Value when that cell is null, and null after a logged failure, so a
                // failed query and an empty result both give null.
                returnValue = cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                ErrorLogger(ex);
            }
            finally
            {
                ((OleDbConnection)conn).Close();
            }

            return returnValue;
        }

        /// <summary>
        /// Runs a single statement inside a transaction. On failure it logs, rolls back and passes
        /// the exception on to the caller.
        /// </summary>
        static internal void ExecuteNonQuery(string commandText, string connectionString, IList<IDbDataParameter> parameters)
        {
            // Unlike the reader helpers, an empty command text throws an exception with a message
            // to the caller.
            if (String.IsNullOrEmpty(commandText)) throw new Exception("ExecuteNonQuery: Manca la query");

            OleDbTransaction trans = null;
            try
            {
                using (OleDbConnection conn = new OleDbConnection(connectionString))
                {

                    conn.Open();
                    // Each call runs in its own transaction with ReadUncommitted isolation,
                    // committed right after the single statement.
                    trans = conn.BeginTransaction(System.Data.IsolationLevel.ReadUncommitted);
                    IDbCommand cmd = conn.CreateCommand();
                    cmd.Transaction = trans;
                    cmd.CommandText = commandText;
                    if (parameters != null)
                    {
                        foreach (IDbDataParameter p in parameters)
                            cmd.Parameters.Add(p);
                    }
                    cmd.ExecuteNonQuery();
                    trans.Commit();
                }

            }
            catch (Exception ex)
            {
                // Logs first, then tries to roll back; a failing rollback is logged too and does
                // not replace the original exception, which the bare throw rethrows with its stack
                // trace.
                ErrorLogger(ex);

                try
                {
                    if (trans != null)
                        trans.Rollback();
                }
                catch (Exception ex2) { ErrorLogger(ex2); }
                throw;
            }
        }
        #endregion-------------------- ADO Executes --------------------

        /// <summary>
        /// Reads the OLE DB Columns schema rowset restricted to tableName (third slot of the
        /// restriction array); in each row, index 3 is COLUMN_NAME. Any failure, including a bad
        /// connection string, is logged and gives false.
        /// </summary>
        static internal bool DoesFieldExist(string tableName, string ColumnName, string connectionString)
        {
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(connectionString);
                conn.Open();

                DataTable columns = conn.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Columns, new Object[] { null, null, tableName, null });
                foreach (DataRow row in columns.Rows)
                {
                    // The comparison is exact and case-sensitive: for a column named codreg,
                    // ColumnName "codreg" returns true but "CODREG" does not.
                    if (row.ItemArray[3].ToString() == ColumnName)
                        return true;
                }
            }
            catch (Exception ex)
            {
                ErrorLogger(ex);
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }

            return false;
        }

        /// <summary>
        /// Controlla se il campo <value>name</value> esiste o meno nel <value>IDataReader</value>
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsFieldExist(this IDataReader reader, string name)
        {
            try
            {
                // GetOrdinal throws IndexOutOfRangeException for a missing name; only that case
                // maps to false, and any other exception, such as from a closed reader, reaches
                // the caller.
                int ordinal = reader.GetOrdinal(name);
                return true;
            }
            catch (IndexOutOfRangeException)
            {
                return false;
            }
        }

        /// <summary>
        /// Se il campo <value>name</value> è DBNull restituisca String.Empty
        /// in caso di campo stringa, valore di T altrimenti
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="reader"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T GetValueOrDefault<T>(this IDataReader reader, string name)
        {
            // GetOrdinal throws for a missing column, so call IsFieldExist first when the column
            // is optional. The value is cast, not converted: reading an Int16 column with T = int
            // throws InvalidCastException.
            int ordinal = reader.GetOrdinal(name);
            object o = GetValueOrDefault<T>(reader.GetValue(ordinal));
            // Only reached for a reference-type T other than string on a null or DBNull value; the
            // result is still null.
            if (o == null) return default(T);
            return (T)o;
        }

        public static T GetValueOrDefault<T>(object value)
        {
            // Examples: DBNull with T = string gives an empty string, with T = int gives 0, with T
            // = DateTime gives DateTime.MinValue; a non-null value is returned by direct cast.
            if (value != null && value.GetType() != typeof(DBNull))
                return (T)value;
            else
            {
                if (typeof(T) == typeof(string))
                {
                    value = String.Empty;
                    return (T)value;
                }
                else
                    return default(T);
            }
        }

        /// <summary>
        /// Si occupa di convertire una string in short<br/>
        /// In caso di Argument/Format/Overflow exceptions restituisce 0
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static short ConvertStringToShort(string value)
        {
            // TryParse uses the current culture. "123" gives 123, while "40000" overflows and
            // "abc", "" and null fail, and all three give 0, so 0 also stands for failure.
            short ret;
            if (!Int16.TryParse(value, out ret))
            {
                ret = 0;
            }

            return ret;
        }

        /// <summary>
        /// Appends the exception's type, message, source and stack trace to
        /// LansaRen_ErrorLog_day-month-year.txt, with no leading zeros, in the Log folder under the
        /// application path, so one file collects a day's errors. Nothing is written unless that
        /// Log folder already exists. Every failure inside, including a missing registry key, is
        /// swallowed, so calling this from a catch block never throws a second exception.
        /// </summary>
        internal static void ErrorLogger(this Exception ex)
        {
            try
            {
                RegistryKey rkLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE\\VALVIVEX\\VENERE");

                FolderDB = CheckPath(rkLocalMachine.GetValue("Path Applicativo").ToString());
                rkLocalMachine.Close();

                if (FolderDB == String.Empty) return;
                if (!Directory.Exists(FolderDB)) return;
                if (!Directory.Exists(FolderDB + "\\Log")) return;

                string m_year = DateTime.Now.Year.ToString();
                string m_month = DateTime.Now.Month.ToString();
                string m_day = DateTime.Now.Day.ToString();
                string m_filename = m_day + "-" + m_month + "-" + m_year;
                StreamWriter w = null;
                w = new StreamWriter(FolderDB + "\\Log\\LansaRen_ErrorLog_" + m_filename + ".txt", true);
                w.WriteLine("==================================================================================");
                w.WriteLine("Timestamp: '" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "'");

                w.WriteLine("Exception: '" + ex.GetType().Name + "'");
                w.WriteLine("Message: '" + ex.Message + "'");
                w.WriteLine("Source: '" + ex.Source + "'");
                w.WriteLine("Stack Trace: ");
                w.WriteLine(ex.StackTrace);
                w.WriteLine("==================================================================================");
                w.Flush();
                if (w != null)
                {
                    w.Dispose();
                    w.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Same daily-file scheme as ErrorLogger, with prefix LansaRen_Log_ and only a message, but
        /// without a try/catch: a missing registry key or an I/O failure such as a locked file
        /// reaches the caller.
        /// </summary>
        internal static void Logger(string Message)
        {
            RegistryKey rkLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE\\VALVIVEX\\VENERE");

            FolderDB = CheckPath(rkLocalMachine.GetValue("Path Applicativo").ToString());
            rkLocalMachine.Close();

            if (FolderDB == String.Empty) return;
            if (!Directory.Exists(FolderDB)) return;
            if (!Directory.Exists(FolderDB + "\\Log")) return;

            string m_year = DateTime.Now.Year.ToString();
            string m_month = DateTime.Now.Month.ToString();
            string m_day = DateTime.Now.Day.ToString();
            string m_filename = m_day + "-" + m_month + "-" + m_year;
            StreamWriter w = null;
            w = new StreamWriter(System.IO.Path.Combine(FolderDB, @"Log\") + "LansaRen_Log_" + m_filename + ".txt", true);
            w.WriteLine("==================================================================================");
            w.WriteLine("Timestamp: '" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToLongTimeString() + "'");

            w.WriteLine("Message: '" + Message + "'");
            w.WriteLine("==================================================================================");
            w.Flush();
            if (w != null)
            {
                w.Dispose();
                w.Close();
            }
        }

        /// <summary>
        /// Writes the XML text as it is to its own file Log_Title_ticks.xml, using UTC ticks, so
        /// each call gets a new file. Characters not allowed in file names make the StreamWriter
        /// throw, and that failure goes to ErrorLogger.
        /// </summary>
        internal static void LoggerXML(string Title, string XML)
        {
            try
            {
                RegistryKey rkLocalMachine = Registry.LocalMachine.OpenSubKey("SOFTWARE\\VALVIVEX\\VENERE");

                FolderDB = CheckPath(rkLocalMachine.GetValue("Path Applicativo").ToString());
                rkLocalMachine.Close();

                if (FolderDB == String.Empty) return;
                if (!Directory.Exists(FolderDB)) return;
                if (!Directory.Exists(FolderDB + "\\Log")) return;

                StreamWriter w = null;
                w = new StreamWriter(FolderDB + "\\Log\\Log_" + Title + "_" + DateTime.UtcNow.Ticks + ".xml", true);
                w.WriteLine(XML);
                w.Flush();
                if (w != null)
                {
                    w.Dispose();
                    w.Close();
                }

            }
            catch (Exception ex) { ErrorLogger(ex); }
        }

        #region -------------------- Extension Classes --------------------
        /// <summary>
        /// Thin P/Invoke wrappers over the Win32 profile-string functions, which read and write
        /// key=value pairs under [section] headers in an INI file.
        /// </summary>
        internal static class IniFile
        {
            [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
            private extern static Int64 WritePrivateProfileString(string section,
                    string key, string val, string filePath);
            [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
            private extern static int GetPrivateProfileString(string section,
                    string key, string def, System.Text.StringBuilder retVal,
                    int size, string filePath);

            /// <summary>
            /// Creates the section or key when missing and replaces an existing value; a path
            /// without a folder is resolved by Windows against the Windows directory, so callers
            /// pass full paths.
            /// </summary>
            internal static void IniWriteValue(string Section, string Key, string Value, string path)
            {
                WritePrivateProfileString(Section, Key, Value, path);
            }
            internal static string IniReadValue(string Section, string Key, string path)
            {
                // Returns an empty string when the file, section or key is missing; values longer
                // than the 255-character buffer come back truncated.
                System.Text.StringBuilder temp = new System.Text.StringBuilder(255);
                int i = GetPrivateProfileString(Section, Key, "", temp, 255, path);
                return temp.ToString();
            }
        }
        #endregion-------------------- Extension Classes --------------------
    }
}
