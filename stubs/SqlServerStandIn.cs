// Stand-in for SQL Server, which can't be had here: an ADO.NET provider that runs this project's
// T-SQL on SQLite (Mono.Data.Sqlite). Its command rewrites the few T-SQL forms that the project
// sends (top(N), len(, for xml raw, root('R'), and the begin try / begin transaction batch) and
// hands everything else to SQLite as it is.
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>
    /// Only a top written with parentheses is rewritten; a plain select top 5 reaches SQLite
    /// unchanged and fails there, while SQL Server accepts top without parentheses.
    /// </summary>
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        public override DbParameter CreateParameter()
        {
            return new SqliteParameter();
        }
    }

    public sealed class StandInConnection : DbConnection
    {
        internal readonly SqliteConnection Inner = new SqliteConnection();

        public override string ConnectionString
        {
            get { return Inner.ConnectionString; }
            set { Inner.ConnectionString = value; }
        }
        public override string Database { get { return Inner.Database; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }
        public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
        public override void Open() { Inner.Open(); }
        public override void Close() { Inner.Close(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Inner.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return new StandInCommand(this); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }

    public sealed class StandInCommand : DbCommand
    {
        static readonly Regex topRegex = new Regex(@"\bselect\s+top\s*\(", RegexOptions.IgnoreCase);
        static readonly Regex lenRegex = new Regex(@"\blen\s*\(", RegexOptions.IgnoreCase);
        static readonly Regex forXmlRegex = new Regex(@"\s+for\s+xml\s+raw\s*,\s*root\s*\(\s*'(\w+)'\s*\)\s*$", RegexOptions.IgnoreCase);
        static readonly Regex batchRegex = new Regex(@"^\s*begin\s+try\s+begin\s+transaction\s+(.*?)\s+commit\s+transaction\s+select\s+0\s+end\s+try\s+begin\s+catch\s+rollback\s+transaction\s+select\s+-1\s+end\s+catch\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        readonly StandInConnection connection;
        readonly SqliteCommand inner;

        internal StandInCommand(StandInConnection connection)
        {
            this.connection = connection;
            inner = connection.Inner.CreateCommand();
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }
        /// <summary>
        /// Assigning a connection throws here, whereas SqlCommand.Connection can be set to another
        /// connection.
        /// </summary>
        protected override DbConnection DbConnection { get { return connection; } set { throw new NotSupportedException(); } }
        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
        protected override DbTransaction DbTransaction { get { return inner.Transaction; } set { inner.Transaction = (SqliteTransaction)value; } }
        public override void Cancel() { inner.Cancel(); }
        /// <summary>
        /// Prepare does nothing here, while SqlCommand.Prepare makes a prepared version of the
        /// command on the server.
        /// </summary>
        public override void Prepare() { }
        protected override DbParameter CreateDbParameter() { return inner.CreateParameter(); }

        public override int ExecuteNonQuery()
        {
            using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
                return reader.RecordsAffected;
        }

        public override object ExecuteScalar()
        {
            using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default))
                return reader.Read() ? reader.GetValue(0) : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            Match batch = batchRegex.Match(CommandText);
            if (batch.Success)
                return OneValue(RunBatch(Rewrite(batch.Groups[1].Value)));
            Match forXml = forXmlRegex.Match(CommandText);
            if (!forXml.Success)
            {
                inner.CommandText = Rewrite(CommandText);
                return inner.ExecuteReader(behavior);
            }
            inner.CommandText = Rewrite(CommandText.Substring(0, forXml.Index));
            bool any = false;
            StringWriter sw = new StringWriter(CultureInfo.InvariantCulture);
            using (SqliteDataReader reader = inner.ExecuteReader())
            {
                using (XmlWriter writer = XmlWriter.Create(sw, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
                {
                    writer.WriteStartElement(forXml.Groups[1].Value);
                    while (reader.Read())
                    {
                        writer.WriteStartElement("row");
                        for (int i = 0; i < reader.FieldCount; i++)
                            if (!reader.IsDBNull(i))
                                writer.WriteAttributeString(XmlConvert.EncodeLocalName(reader.GetName(i)), Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                        writer.WriteEndElement();
                        any = true;
                    }
                    writer.WriteEndElement();
                }
            }
            return OneValue(any ? sw.ToString() : null);
        }

        /// <summary>The batch's statements in one SQLite transaction: 0 when all ran, -1 after a rollback.</summary>
        int RunBatch(string statements)
        {
            using (SqliteTransaction transaction = connection.Inner.BeginTransaction())
            {
                inner.Transaction = transaction;
                inner.CommandText = statements;
                try
                {
                    inner.ExecuteNonQuery();
                    transaction.Commit();
                    return 0;
                }
                catch (SqliteException)
                {
                    transaction.Rollback();
                    return -1;
                }
                finally
                {
                    inner.Transaction = null;
                }
            }
        }

        /// <summary>One row of one column, or no row for null.</summary>
        static DbDataReader OneValue(object value)
        {
            DataTable table = new DataTable();
            table.Columns.Add("", value == null ? typeof(string) : value.GetType());
            if (value != null)
                table.Rows.Add(value);
            return table.CreateDataReader();
        }

        /// <summary>len( as length(, and each select top(N) as that select ending in limit N.</summary>
        static string Rewrite(string sql)
        {
            sql = lenRegex.Replace(sql, "length(");
            MatchCollection tops = topRegex.Matches(sql);
            for (int m = tops.Count - 1; m >= 0; m--)
            {
                int open = tops[m].Index + tops[m].Length, close = Closing(sql, open), end = Closing(sql, close + 1);
                sql = sql.Substring(0, tops[m].Index) + "select" + sql.Substring(close + 1, end - close - 1) + " limit " + sql.Substring(open, close - open) + sql.Substring(end);
            }
            return sql;
        }

        /// <summary>The index of the first ')' from start that closes a parenthesis opened before it, or the end of sql.</summary>
        static int Closing(string sql, int start)
        {
            for (int depth = 0; start < sql.Length; start++)
            {
                if (sql[start] == '(') depth++;
                else if (sql[start] == ')' && depth-- == 0) break;
            }
            return start;
        }
    }
}
