// Stand-in for System.Data.OleDb with the Jet provider (Access .mdb files), which Mono does not
// implement. Only the members the back end calls, compiled as source into each assembly that uses
// them (stubs/OleDb/OleDb.props). The SQL goes to SQLite through Mono.Data.Sqlite: "Data Source" is
// the path of a SQLite file; provider, user, password and workgroup file are ignored. Jet's
// behaviour that the callers rely on is kept: parameters are positional ("?" and "@name" bound in
// order), a bracketed name that is no column is a parameter, TOP n, Len, Left, IsDate, one-argument
// IsNull, Format(x,'yyyyMMdd'), integers read as Int32 (Count(*) too), a column name read twice
// becomes table.column, GetOrdinal throws on an unknown name, a missing file fails to open, and a
// ReadUncommitted transaction is accepted.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    internal class OleDbConnection : IDbConnection
    {
        internal SqliteConnection sqlite;
        HashSet<string> colonne;

        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }

        public string ConnectionString { get; set; }
        /// <summary>
        /// Fixed at 0 in this stub; the real OleDbConnection reports the timeout from the
        /// connection string, which is 15 seconds by default.
        /// </summary>
        public int ConnectionTimeout { get { return 0; } }
        public string Database { get { return ""; } }
        public ConnectionState State { get { return sqlite == null ? ConnectionState.Closed : sqlite.State; } }

        public void Open()
        {
            var builder = new Common.DbConnectionStringBuilder { ConnectionString = ConnectionString };
            string file = ((string)builder["Data Source"]).Replace('\\', '/');
            // Windows file names ignore case
            if (!File.Exists(file) && Directory.Exists(Path.GetDirectoryName(file)))
                file = Directory.GetFiles(Path.GetDirectoryName(file)).FirstOrDefault(f => string.Equals(Path.GetFileName(f), Path.GetFileName(file), StringComparison.OrdinalIgnoreCase)) ?? file;
            sqlite = new SqliteConnection("Data Source=" + file + ";FailIfMissing=True;BinaryGUID=False");
            sqlite.Open();
        }

        public void Close()
        {
            if (sqlite != null) sqlite.Close();
        }

        public void Dispose() { Close(); }
        public void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        public OleDbCommand CreateCommand() { return new OleDbCommand(null, this); }
        IDbCommand IDbConnection.CreateCommand() { return CreateCommand(); }
        public OleDbTransaction BeginTransaction() { return new OleDbTransaction(this, sqlite.BeginTransaction()); }
        // SQLite's transactions are serializable; Jet accepts any isolation level
        public OleDbTransaction BeginTransaction(IsolationLevel isolationLevel) { return BeginTransaction(); }
        IDbTransaction IDbConnection.BeginTransaction() { return BeginTransaction(); }
        IDbTransaction IDbConnection.BeginTransaction(IsolationLevel il) { return BeginTransaction(il); }

        /// <summary>
        /// Only OleDbSchemaGuid.Columns: TABLE_CATALOG, TABLE_SCHEMA, TABLE_NAME, COLUMN_NAME of the
        /// table named by restrictions[2].
        /// </summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            // Here the schema argument and every restriction except the table name are ignored;
            // the real provider honours each schema GUID and returns many more columns, such as
            // ORDINAL_POSITION and DATA_TYPE.
            var table = new DataTable();
            foreach (string name in new[] { "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME" })
                table.Columns.Add(name);
            string tabella = (string)restrictions[2];
            foreach (string colonna in Colonne(tabella))
                table.Rows.Add(null, null, tabella, colonna);
            return table;
        }

        List<string> Colonne(string tabella)
        {
            var nomi = new List<string>();
            using (var cmd = sqlite.CreateCommand())
            {
                cmd.CommandText = "PRAGMA table_info([" + tabella + "])";
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) nomi.Add(r.GetString(1));
            }
            return nomi;
        }

        internal bool IsColonna(string nome)
        {
            if (colonne == null)
            {
                colonne = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var tabelle = new List<string>();
                using (var cmd = sqlite.CreateCommand())
                {
                    cmd.CommandText = "SELECT name FROM sqlite_master WHERE type='table'";
                    using (var r = cmd.ExecuteReader())
                        while (r.Read()) tabelle.Add(r.GetString(0));
                }
                foreach (string t in tabelle) colonne.UnionWith(Colonne(t));
            }
            return colonne.Contains(nome);
        }
    }

    internal class OleDbTransaction : IDbTransaction
    {
        readonly OleDbConnection connection;
        internal readonly SqliteTransaction sqlite;

        internal OleDbTransaction(OleDbConnection connection, SqliteTransaction sqlite)
        {
            this.connection = connection;
            this.sqlite = sqlite;
        }

        public IDbConnection Connection { get { return connection; } }
        public IsolationLevel IsolationLevel { get { return sqlite.IsolationLevel; } }
        public void Commit() { sqlite.Commit(); }
        public void Rollback() { sqlite.Rollback(); }
        public void Dispose() { sqlite.Dispose(); }
    }

    internal static class OleDbSchemaGuid
    {
        public static readonly Guid Columns = new Guid("c8b52214-5cf3-11ce-ade5-00aa0044773d");
    }

    internal class OleDbParameter : IDbDataParameter
    {
        public OleDbParameter() { }
        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        public DbType DbType { get; set; }
        /// <summary>
        /// Left at 0, which is not a ParameterDirection value; the real OleDbParameter defaults to
        /// Input. This stub binds every parameter as input whatever is set.
        /// </summary>
        public ParameterDirection Direction { get; set; }
        /// <summary>
        /// Always true in this stub, unlike the real OleDbParameter, whose IsNullable can be set
        /// and is false by default.
        /// </summary>
        public bool IsNullable { get { return true; } }
        public string ParameterName { get; set; }
        public string SourceColumn { get; set; }
        public DataRowVersion SourceVersion { get; set; }
        public object Value { get; set; }
        public byte Precision { get; set; }
        public byte Scale { get; set; }
        public int Size { get; set; }
    }

    internal class OleDbParameterCollection : List<OleDbParameter>, IDataParameterCollection
    {
        public OleDbParameter AddWithValue(string name, object value)
        {
            var p = new OleDbParameter(name, value);
            Add(p);
            return p;
        }

        public int IndexOf(string name) { return FindIndex(p => p.ParameterName == name); }
        public bool Contains(string name) { return IndexOf(name) >= 0; }
        public void RemoveAt(string name) { RemoveAt(IndexOf(name)); }
        object IDataParameterCollection.this[string name]
        {
            get { return this[IndexOf(name)]; }
            set { this[IndexOf(name)] = (OleDbParameter)value; }
        }
    }

    internal class OleDbCommand : IDbCommand
    {
        public OleDbCommand(string commandText, OleDbConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
            Parameters = new OleDbParameterCollection();
        }

        public string CommandText { get; set; }
        /// <summary>
        /// Stored but never applied, and 0 by default; the real OleDbCommand defaults to 30 seconds
        /// and enforces it.
        /// </summary>
        public int CommandTimeout { get; set; }
        public CommandType CommandType { get; set; }
        public OleDbConnection Connection { get; set; }
        IDbConnection IDbCommand.Connection { get { return Connection; } set { Connection = (OleDbConnection)value; } }
        public OleDbParameterCollection Parameters { get; private set; }
        IDataParameterCollection IDbCommand.Parameters { get { return Parameters; } }
        public IDbTransaction Transaction { get; set; }
        public UpdateRowSource UpdatedRowSource { get; set; }

        /// <summary>
        /// Cancel and Prepare do nothing in this stub; the real OleDbCommand tries to cancel a
        /// running command and prepares the statement on the provider.
        /// </summary>
        public void Cancel() { }
        public void Prepare() { }
        public IDbDataParameter CreateParameter() { return new OleDbParameter(); }
        public void Dispose() { }

        public int ExecuteNonQuery()
        {
            using (var cmd = Comando())
                return cmd.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            using (var reader = ExecuteReader())
                return reader.Read() ? reader.GetValue(0) : null;
        }

        public OleDbDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }
        IDataReader IDbCommand.ExecuteReader() { return ExecuteReader(); }
        IDataReader IDbCommand.ExecuteReader(CommandBehavior behavior) { return ExecuteReader(behavior); }

        public OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            using (var cmd = Comando())
            using (var r = cmd.ExecuteReader())
                return new OleDbDataReader(r, (behavior & CommandBehavior.CloseConnection) != 0 ? Connection : null);
        }

        SqliteCommand Comando()
        {
            var cmd = Connection.sqlite.CreateCommand();
            int segnaposti;
            cmd.CommandText = JetSql.Traduci(CommandText, Connection, out segnaposti);
            // The real provider raises this message as an OleDbException; the stub throws
            // InvalidOperationException instead, and parameters beyond the placeholder count are
            // left unbound without error.
            if (segnaposti > Parameters.Count) throw new InvalidOperationException("No value given for one or more required parameters.");
            for (int i = 0; i < segnaposti; i++)
                cmd.Parameters.Add(new SqliteParameter { Value = Parameters[i].Value ?? DBNull.Value });
            if (Transaction != null) cmd.Transaction = ((OleDbTransaction)Transaction).sqlite;
            return cmd;
        }
    }

    /// <summary>
    /// The rows of one result, read at once; names and values as Jet gives them.
    /// </summary>
    internal class OleDbDataReader : IDataReader
    {
        readonly string[] nomi;
        readonly Type[] tipi;
        readonly List<object[]> righe = new List<object[]>();
        readonly OleDbConnection daChiudere;
        int riga = -1;

        internal OleDbDataReader(SqliteDataReader r, OleDbConnection daChiudere)
        {
            this.daChiudere = daChiudere;
            nomi = new string[r.FieldCount];
            tipi = new Type[r.FieldCount];
            for (int i = 0; i < nomi.Length; i++)
            {
                nomi[i] = r.GetName(i);
                tipi[i] = r.GetFieldType(i) == typeof(long) ? typeof(int) : r.GetFieldType(i);
            }
            // A name read from two tables is qualified by its table
            if (nomi.GroupBy(n => n, StringComparer.OrdinalIgnoreCase).Any(g => g.Count() > 1))
            {
                DataTable schema = r.GetSchemaTable();
                string[] semplici = (string[])nomi.Clone();
                for (int i = 0; i < nomi.Length; i++)
                    if (semplici.Count(n => string.Equals(n, semplici[i], StringComparison.OrdinalIgnoreCase)) > 1)
                        nomi[i] = schema.Rows[i]["BaseTableName"] + "." + semplici[i];
            }
            while (r.Read())
            {
                var valori = new object[nomi.Length];
                r.GetValues(valori);
                for (int i = 0; i < valori.Length; i++)
                    if (valori[i] is long) valori[i] = (int)(long)valori[i];
                righe.Add(valori);
            }
        }

        /// <summary>
        /// Unlike the real reader, Read does not throw after Close; it keeps stepping through the
        /// rows held in memory.
        /// </summary>
        public bool Read() { return ++riga < righe.Count; }
        public bool NextResult() { return false; }
        public int Depth { get { return 0; } }
        public int RecordsAffected { get { return -1; } }
        public bool IsClosed { get; private set; }
        /// <summary>
        /// Throws in this stub, whereas the real reader returns a table that describes each column.
        /// </summary>
        public DataTable GetSchemaTable() { throw new NotSupportedException(); }

        public void Close()
        {
            IsClosed = true;
            if (daChiudere != null) daChiudere.Close();
        }

        public void Dispose() { Close(); }

        public int FieldCount { get { return nomi.Length; } }
        public string GetName(int i) { return nomi[i]; }
        public Type GetFieldType(int i) { return tipi[i]; }
        public string GetDataTypeName(int i) { return tipi[i].Name; }

        public int GetOrdinal(string name)
        {
            int i = Array.FindIndex(nomi, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (i < 0) throw new IndexOutOfRangeException(name);
            return i;
        }

        public object GetValue(int i) { return righe[riga][i]; }
        public int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, nomi.Length);
            Array.Copy(righe[riga], values, n);
            return n;
        }
        public bool IsDBNull(int i) { return GetValue(i) is DBNull; }
        public object this[int i] { get { return GetValue(i); } }
        public object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public bool GetBoolean(int i) { return (bool)GetValue(i); }
        public byte GetByte(int i) { return (byte)GetValue(i); }
        public char GetChar(int i) { return (char)GetValue(i); }
        public DateTime GetDateTime(int i) { return (DateTime)GetValue(i); }
        public decimal GetDecimal(int i) { return (decimal)GetValue(i); }
        public double GetDouble(int i) { return (double)GetValue(i); }
        public float GetFloat(int i) { return (float)GetValue(i); }
        public Guid GetGuid(int i) { return (Guid)GetValue(i); }
        public short GetInt16(int i) { return (short)GetValue(i); }
        public int GetInt32(int i) { return (int)GetValue(i); }
        public long GetInt64(int i) { return (int)GetValue(i); }
        public string GetString(int i) { return (string)GetValue(i); }
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }
        public IDataReader GetData(int i) { throw new NotSupportedException(); }
    }

    internal class OleDbDataAdapter
    {
        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            SelectCommand = new OleDbCommand(selectCommandText, selectConnection);
        }

        public OleDbCommand SelectCommand { get; set; }

        /// <summary>
        /// The stub needs an already open connection and adds every column anew. The real
        /// OleDbDataAdapter opens and closes a closed connection itself and maps result columns
        /// onto columns the table already has.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            using (OleDbDataReader r = SelectCommand.ExecuteReader())
            {
                for (int i = 0; i < r.FieldCount; i++)
                    dataTable.Columns.Add(r.GetName(i), r.GetFieldType(i));
                var valori = new object[r.FieldCount];
                int n = 0;
                for (; r.Read(); n++)
                {
                    r.GetValues(valori);
                    dataTable.Rows.Add(valori);
                }
                return n;
            }
        }
    }

    /// <summary>
    /// Turns Jet SQL into SQLite's. Text between quotes is left alone.
    /// </summary>
    internal static class JetSql
    {
        internal static string Traduci(string sql, OleDbConnection connection, out int segnaposti)
        {
            // Parameters: "?", "@name" and a bracketed name that is no column, all bound in order
            var testo = new System.Text.StringBuilder();
            segnaposti = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'')
                {
                    int fine = FineLetterale(sql, i);
                    testo.Append(sql, i, fine - i);
                    i = fine - 1;
                }
                else if (c == '?' || c == '@')
                {
                    if (c == '@') while (i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_')) i++;
                    testo.Append('?');
                    segnaposti++;
                }
                else if (c == '[')
                {
                    int fine = sql.IndexOf(']', i);
                    string nome = sql.Substring(i + 1, fine - i - 1);
                    if (connection.IsColonna(nome)) testo.Append(sql, i, fine - i + 1);
                    else
                    {
                        testo.Append('?');
                        segnaposti++;
                    }
                    i = fine;
                }
                else testo.Append(c);
            }
            sql = testo.ToString();

            Match m;
            while ((m = Trova(sql, @"\b(Len|Left|IsDate|IsNull|Format)\s*\(")) != null)
            {
                int apre = m.Index + m.Length - 1;
                int chiude = Chiusura(sql, apre + 1);
                List<string> arg = Argomenti(sql.Substring(apre + 1, chiude - apre - 1));
                string funzione;
                switch (m.Groups[1].Value.ToUpperInvariant())
                {
                    case "LEN": funzione = "length(" + arg[0] + ")"; break;
                    case "LEFT": funzione = "substr(" + arg[0] + ",1," + arg[1] + ")"; break;
                    case "ISDATE": funzione = "(julianday(" + arg[0] + ") IS NOT NULL)"; break;
                    case "ISNULL": funzione = "((" + arg[0] + ") IS NULL)"; break;
                    default:
                        if (arg[1].Trim() != "'yyyyMMdd'") throw new NotSupportedException("Format " + arg[1]);
                        funzione = "strftime('%Y%m%d'," + arg[0] + ")";
                        break;
                }
                sql = sql.Substring(0, m.Index) + funzione + sql.Substring(chiude + 1);
            }

            // TOP n becomes LIMIT n at the end of its own SELECT
            while ((m = Trova(sql, @"\bTOP\s+(\d+)\s")) != null)
            {
                int fine = Chiusura(sql, m.Index);
                if (fine == sql.Length) fine = sql.TrimEnd(' ', ';', '\r', '\n').Length;
                sql = sql.Substring(0, m.Index) + sql.Substring(m.Index + m.Length, fine - m.Index - m.Length) + " LIMIT " + m.Groups[1].Value + sql.Substring(fine);
            }
            return sql;
        }

        static Match Trova(string sql, string pattern)
        {
            for (Match m = Regex.Match(sql, pattern, RegexOptions.IgnoreCase); m.Success; m = m.NextMatch())
                if (sql.Substring(0, m.Index).Count(c => c == '\'') % 2 == 0) return m;
            return null;
        }

        static int FineLetterale(string sql, int apre)
        {
            int i = sql.IndexOf('\'', apre + 1);
            return i < 0 ? sql.Length : i + 1;
        }

        /// <summary>
        /// The index of the parenthesis closing the one open at start, or the length of the text.
        /// </summary>
        static int Chiusura(string sql, int start)
        {
            int livello = 0;
            for (int i = start; i < sql.Length; i++)
            {
                if (sql[i] == '\'') i = FineLetterale(sql, i) - 1;
                else if (sql[i] == '(') livello++;
                else if (sql[i] == ')' && livello-- == 0) return i;
            }
            return sql.Length;
        }

        static List<string> Argomenti(string testo)
        {
            var arg = new List<string>();
            int livello = 0, inizio = 0;
            for (int i = 0; i < testo.Length; i++)
            {
                if (testo[i] == '\'') i = FineLetterale(testo, i) - 1;
                else if (testo[i] == '(') livello++;
                else if (testo[i] == ')') livello--;
                else if (testo[i] == ',' && livello == 0)
                {
                    arg.Add(testo.Substring(inizio, i - inizio));
                    inizio = i + 1;
                }
            }
            arg.Add(testo.Substring(inizio));
            return arg;
        }
    }
}
