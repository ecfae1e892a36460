/*
 * Wraps one ADO.NET connection made by the provider factory that a subclass passes in.
 * ConnectWithCredentials has the subclass build a connection string and hands it to ConnectTo,
 * which always closes any earlier connection first; Connect and ConnectDefault replay the stored
 * string or credentials. Each command built here gets the connector's command timeout, and each
 * command run passes through Ready, which attaches the current transaction. Results come back as
 * DataSets or DataTables filled by a data adapter, as readers or scalars, or as the first column
 * collected into lists and sets. Subclasses supply the dialect: quoting, qualified names, date
 * literals, limited SELECT text and error codes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;
using App.DataServices;
using App.Models;
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.Entity;

namespace App.DataAccess
{
    /// <summary>
    /// What the MySQL and SQL Server connectors share: one ADO.NET connection from the
    /// provider's factory, the open transaction that every command carries, and the plain
    /// ADO.NET members. Connect failures come back as DBConnectResult codes with the driver's
    /// message, never as exceptions.
    /// </summary>
    public abstract class DatabaseConnectorBase : IDatabaseConnector
    {
        /// <summary>
        /// Set once by the subclass constructor; it makes the connection, the data adapters and the
        /// command builders, and its namespace is what ProviderName reports.
        /// </summary>
        private DbProviderFactory factory;
        /// <summary>
        /// Null until a ConnectTo succeeds and again after Close, so members that use it directly
        /// (SelectDatabase, GetServerVersion, CreateCommand, GetSchema) need a successful connect
        /// first.
        /// </summary>
        private DbConnection connection;
        /// <summary>
        /// Set by BeginTransaction and cleared by Close; Ready attaches it to every command it
        /// runs, so once a transaction is begun all later commands on this connector join it.
        /// </summary>
        private DbTransaction transaction;
        /// <summary>
        /// Kept even when the connect fails, so Connect and ConnectDefault reuse it and
        /// CommandTimeout reads it.
        /// </summary>
        private ConnectionOptions options;
        /// <summary>
        /// Only recorded by SetAutoCommit and reported by AutoCommit; it starts as true.
        /// </summary>
        private bool autoCommit = true;
        /// <summary>
        /// server, database, userName and password are set only by ConnectWithCredentials, before
        /// it tries to connect, so ConnectDefault reuses them even after a failed attempt.
        /// </summary>
        private string server;
        private string database;
        private string userName;
        private string password;
        /// <summary>
        /// Stored as the caller gave it, before CompleteConnectionString adds anything, and only
        /// after Open succeeds; a failed ConnectTo leaves the previous string in place.
        /// </summary>
        private string connectionString;

        /// <summary>
        /// Raised with true and the new connection after it opens, and with false and the old
        /// connection after Close releases it.
        /// </summary>
        public event StateChangedHandler StateChanged;

        /// <summary>
        /// Raised only for a failed connect, with the exception, just before the failure result is
        /// returned.
        /// </summary>
        public event ErrorHandler ErrorOccurred;

        /// <summary>
        /// Subclasses pass their driver's factory, for example MySqlConnectorFactory.Instance in
        /// the MySQL connector.
        /// </summary>
        protected DatabaseConnectorBase(DbProviderFactory factory)
        {
            this.factory = factory;
        }

        #region what differs per database

        /// <summary>
        /// Used by ConnectWithCredentials; the options carry timeouts, charset, pooling and the
        /// address's ConnectionComplex.
        /// </summary>
        public abstract string CreateConnectionString(string server, string database, string userName, string password, ConnectionOptions options);

        /// <summary>
        /// The connection string for the Windows (integrated) account; null when not supported.
        /// </summary>
        public abstract string GetConnectionInfo(string server, string database, ConnectionOptions options);

        /// <summary>
        /// Connects with the Windows (integrated) account.
        /// </summary>
        public abstract DBConnectResult TestConnection(string server, string database, ConnectionOptions options);

        /// <summary>
        /// The server's version as a boxed DBMSSqlVersion2 / DBMySqlVersion2.
        /// </summary>
        public abstract object GetNativeConnection();

        /// <summary>
        /// The server's offset from UTC.
        /// </summary>
        public abstract TimeSpan GetTimeout();

        /// <summary>
        /// Quotes an identifier; text that is already quoted is left as it is.
        /// </summary>
        public abstract string EscapeName(string name);

        /// <summary>
        /// The full object name (catalog, schema, table), empty parts left out.
        /// </summary>
        public abstract string FormatFilter(string catalogName, string schemaName, string tableName);

        /// <summary>
        /// A quoted SQL date literal.
        /// </summary>
        public abstract string FormatDate(DateTime value);

        /// <summary>
        /// Builds "SELECT columns FROM from [WHERE] [GROUP BY] [HAVING] [ORDER BY]" limited to
        /// top rows; null columns mean *, a null or negative top means no limit.
        /// </summary>
        public abstract string BuildErrorMessage(int? top, string columns, string from, string where = null, string groupBy = null, string having = null, string orderBy = null);

        /// <summary>
        /// Whether the database (catalog) of that name exists.
        /// </summary>
        public abstract bool HasTable(string databaseName);

        /// <summary>
        /// The driver's own error number for an exception; the MySQL connector answers 0 for
        /// anything that is not a MySqlException.
        /// </summary>
        public abstract long GetErrorCode(Exception exception);

        /// <summary>
        /// Reported in Description and used by the factory's switch on DBVersion.
        /// </summary>
        public abstract DBVersion Version { get; }

        /// <summary>
        /// The schema assumed when none is given; MySQL answers an empty string because it has no
        /// schema level.
        /// </summary>
        public abstract string DefaultSchema { get; }

        /// <summary>
        /// Adds what the connector needs to a given connection string.
        /// </summary>
        protected virtual string CompleteConnectionString(string connectionString)
        {
            // Runs on every string ConnectTo opens, including strings a caller supplies directly;
            // the MySQL connector adds AllowUserVariables here.
            return connectionString;
        }

        /// <summary>
        /// The failure code for a driver exception raised while connecting.
        /// </summary>
        protected virtual DBConnectResultCode GetConnectFailCode(Exception exception)
        {
            // Reached from the catch in ConnectTo; the MySQL connector maps known server error
            // numbers to more specific codes.
            return DBConnectResultCode.CONNECT_FAIL;
        }

        #endregion

        #region connection

        /// <summary>
        /// Switches the open connection's current database; DatabaseName then reports the new one,
        /// but Connect reopens with the stored string and returns to that string's database.
        /// </summary>
        public void SelectDatabase(string databaseName)
        {
            this.connection.ChangeDatabase(databaseName);
        }

        /// <summary>
        /// The credentials are stored before the attempt, so a later ConnectDefault reuses them
        /// whether or not this connect succeeds.
        /// </summary>
        public DBConnectResult ConnectWithCredentials(string server, string database, string userName, string password, ConnectionOptions options)
        {
            this.server = server;
            this.database = database;
            this.userName = userName;
            this.password = password;
            return ConnectTo(CreateConnectionString(server, database, userName, password, options), options);
        }

        public DBConnectResult ConnectTo(string connectionString, ConnectionOptions options)
        {
            // Closing first means a connector never holds two connections, and any transaction
            // from the old connection is dropped.
            Close();
            this.options = options;
            try
            {
                DbConnection newConnection = this.factory.CreateConnection();
                // The driver's additions are applied to the opened string only; the stored
                // connectionString keeps the caller's text.
                newConnection.ConnectionString = CompleteConnectionString(connectionString);
                newConnection.Open();
                // The field is assigned only after Open succeeds, so on failure the connector
                // stays closed, because Close already ran.
                this.connection = newConnection;
                this.connectionString = connectionString;
                if (StateChanged != null) StateChanged(true, newConnection);
                return new DBConnectResult(DBConnectResultCode.SUCC);
            }
            catch (Exception ex)
            {
                if (ErrorOccurred != null) ErrorOccurred(ex);
                // The driver's message travels inside the result, so callers test the code rather
                // than catching exceptions.
                return new DBConnectResult(GetConnectFailCode(ex), new string[] { ex.Message });
            }
        }

        /// <summary>
        /// Connects again with the last connection string.
        /// </summary>
        public DBConnectResult Connect()
        {
            // Uses the options of the last attempt, even a failed one, together with the last
            // successfully opened string.
            return ConnectTo(this.connectionString, this.options);
        }

        /// <summary>
        /// Connects with the last credentials to the server's default database.
        /// </summary>
        public DBConnectResult ConnectDefault()
        {
            // A null database makes CreateConnectionString leave the database out, so the server's
            // default applies.
            return ConnectWithCredentials(this.server, null, this.userName, this.password, this.options);
        }

        /// <summary>
        /// Closes the connection; answers whether it was open.
        /// </summary>
        public bool IsConnected()
        {
            // The state is read before Close; Close raises StateChanged(false, ...) whenever a
            // connection object was held, even one that is no longer open.
            bool wasOpen = IsReadOnly;
            Close();
            return wasOpen;
        }

        public string GetServerVersion()
        {
            // The driver's version text, for example the major.minor string that the MySQL
            // connector splits in GetNativeConnection.
            return this.connection.ServerVersion;
        }

        public void SetAutoCommit(bool autoCommit)
        {
            // Only records the flag that AutoCommit reports; transactions are controlled through
            // BeginTransaction.
            this.autoCommit = autoCommit;
        }

        public DbTransaction BeginTransaction()
        {
            // The transaction is kept in the field so that Ready attaches it to every later
            // command until Close clears it.
            this.transaction = this.connection.BeginTransaction();
            return this.transaction;
        }

        public bool IsSameConnection(object other)
        {
            // True for this connector itself or for its current DbConnection; false for null or
            // for a connection that has since been replaced.
            return other != null && (ReferenceEquals(other, this) || ReferenceEquals(other, this.connection));
        }

        public void Dispose()
        {
            // Disposing only closes; the connector can connect again afterwards with Connect.
            Close();
        }

        private void Close()
        {
            // The fields are cleared before closing so the connector counts as closed even if
            // old.Close throws; that exception is swallowed.
            DbConnection old = this.connection;
            this.connection = null;
            this.transaction = null;
            if (old == null) return;
            try { old.Close(); }
            catch { }
            // Raised after the close, with the connection that was released.
            if (StateChanged != null) StateChanged(false, old);
        }

        #endregion

        #region commands

        public QueryCommand CreateCommand(string commandText = null, bool isStoredProcedure = false)
        {
            // Needs an open connector, since it uses the current connection.
            DbCommand command = this.connection.CreateCommand();
            command.CommandText = commandText;
            command.CommandType = isStoredProcedure ? CommandType.StoredProcedure : CommandType.Text;
            // CommandTimeout falls back to 30 seconds when there are no options or their timeout
            // is not positive.
            command.CommandTimeout = CommandTimeout;
            // The transaction current at creation is attached; Ready attaches it again before
            // running, in case BeginTransaction was called in between.
            return new QueryCommand(command).Attach(this.transaction);
        }

        public DbDataAdapter CreateDataAdapter()
        {
            return this.factory.CreateDataAdapter();
        }

        public DbCommandBuilder CreateCommandBuilder()
        {
            return this.factory.CreateCommandBuilder();
        }

        /// <summary>
        /// The command, ready to run on this connection (with the open transaction).
        /// </summary>
        private DbCommand Ready(QueryCommand command)
        {
            // Commands built before BeginTransaction, or handed in from outside, pick up the
            // current transaction here.
            command.Attach(this.transaction);
            return command.Prepare();
        }

        private DbCommand Ready(string sql)
        {
            // A plain text command with no parameters.
            return Ready(CreateCommand(sql, false));
        }

        private DataSet Fill(DbCommand command)
        {
            // A fresh DataSet for each call; the adapter adds one table for each result set the
            // command returns.
            DataSet dataSet = new DataSet();
            DbDataAdapter adapter = CreateDataAdapter();
            adapter.SelectCommand = command;
            adapter.Fill(dataSet);
            return dataSet;
        }

        private DataTable FillTable(DbCommand command)
        {
            DataSet dataSet = Fill(command);
            // A statement that returns no result set gives an empty DataTable rather than null.
            return dataSet.Tables.Count > 0 ? dataSet.Tables[0] : new DataTable();
        }

        /// <summary>
        /// The Execute* and Query* pairs run the same path: Ready, then fill through the data
        /// adapter.
        /// </summary>
        public DataSet ExecuteDataSet(string sql) { return Fill(Ready(sql)); }

        public DataSet ExecuteCommandDataSet(QueryCommand command) { return Fill(Ready(command)); }

        public DataTable ExecuteTable(string sql) { return FillTable(Ready(sql)); }

        public DataTable ExecuteCommandTable(QueryCommand command) { return FillTable(Ready(command)); }

        public DataSet QueryDataSet(string sql) { return Fill(Ready(sql)); }

        public DataSet QueryCommandDataSet(QueryCommand command) { return Fill(Ready(command)); }

        public DataTable QueryTable(string sql) { return FillTable(Ready(sql)); }

        public DataTable QueryCommandTable(QueryCommand command) { return FillTable(Ready(command)); }

        /// <summary>
        /// Runs sql with the values bound to @p0, @p1 ...; a null value is sent as NULL.
        /// </summary>
        public DataTable ExecuteWithParams(string sql, params string[] parameters)
        {
            // Parameters are named by position: for "... WHERE a=@p0 AND b=@p1" with "x" and "y",
            // @p0 gets "x" and @p1 gets "y"; a null array adds none.
            QueryCommand command = CreateCommand(sql, false);
            for (int i = 0; parameters != null && i < parameters.Length; i++)
            {
                command.AddParameter("@p" + i, parameters[i]);
            }
            return FillTable(Ready(command));
        }

        public int ExecuteNonQuery(string sql, DbTransaction transaction = null)
        {
            QueryCommand command = CreateCommand(sql, false);
            // A caller's transaction is handed to the command through method_7 before Ready
            // attaches the connector's current one.
            if (transaction != null) command.method_7(transaction);
            return Ready(command).ExecuteNonQuery();
        }

        public int ExecuteCommandNonQuery(QueryCommand command) { return Ready(command).ExecuteNonQuery(); }

        /// <summary>
        /// The reader holds the connection busy until the caller disposes it.
        /// </summary>
        public IDataReader ExecuteReader(string sql) { return Ready(sql).ExecuteReader(); }

        public IDataReader ExecuteCommandReader(QueryCommand command) { return Ready(command).ExecuteReader(); }

        public XmlReader ExecuteXmlReader(string sql) { return ToXml(ExecuteDataSet(sql)); }

        public XmlReader ExecuteCommandXmlReader(QueryCommand command) { return ToXml(ExecuteCommandDataSet(command)); }

        private static XmlReader ToXml(DataSet dataSet)
        {
            // The whole result is filled into memory first and its XML read back from a string, so
            // the reader does not stream from the server.
            return XmlReader.Create(new StringReader(dataSet.GetXml()));
        }

        public object ExecuteScalar(string sql) { return Ready(sql).ExecuteScalar(); }

        public object ExecuteCommandScalar(QueryCommand command) { return Ready(command).ExecuteScalar(); }

        /// <summary>
        /// Runs the commands in order and answers the last one's scalar.
        /// </summary>
        public object ExecuteBatchScalar(QueryCommand[] commands)
        {
            // An empty array returns null; earlier scalars are discarded and each command runs on
            // its own.
            object result = null;
            foreach (QueryCommand command in commands)
            {
                result = ExecuteCommandScalar(command);
            }
            return result;
        }

        public void RunCommand(QueryCommand command)
        {
            ExecuteCommandNonQuery(command);
        }

        /// <summary>
        /// One command running the texts one after the other, with all their parameters.
        /// </summary>
        public QueryCommand CombineCommands(QueryCommand[] commands)
        {
            // Texts are joined with ";" and a line break, so two commands become one batch;
            // parameters are copied by name and value only.
            QueryCommand combined = CreateCommand(string.Join(";" + Environment.NewLine, commands.Select(c => c.DbCommand_0.CommandText)), false);
            foreach (QueryCommand command in commands)
            {
                foreach (DbParameter parameter in command.DbCommand_0.Parameters)
                {
                    // Commands that reuse a name such as @p0 put two parameters of that name into
                    // the one collection.
                    combined.AddParameter(parameter.ParameterName, parameter.Value);
                }
            }
            return combined;
        }

        #endregion

        #region loading values of the first column

        private TCollection LoadFirstColumn<T, TCollection>(string sql, TCollection target) where TCollection : ICollection<T>
        {
            // Only column 0 of each row is read, converted to T by ValueConverter.ConvertTo.
            using (IDataReader reader = ExecuteReader(sql))
            {
                while (reader.Read())
                {
                    // A target passed in is appended to, not cleared; with a HashSet, repeated
                    // values are kept once.
                    target.Add(ValueConverter.ConvertTo<T>(reader.GetValue(0)));
                }
            }
            return target;
        }

        /// <summary>
        /// LoadSet and LoadUniqueSet run the same path, as do LoadList, LoadItems, LoadRecords and
        /// LoadEntries; each creates a new collection when none is given.
        /// </summary>
        public HashSet<T> LoadSet<T>(string sql, HashSet<T> target = null) { return LoadFirstColumn<T, HashSet<T>>(sql, target ?? new HashSet<T>()); }

        public HashSet<T> LoadUniqueSet<T>(string sql, HashSet<T> target = null) { return LoadFirstColumn<T, HashSet<T>>(sql, target ?? new HashSet<T>()); }

        public List<T> LoadList<T>(string sql, List<T> target = null) { return LoadFirstColumn<T, List<T>>(sql, target ?? new List<T>()); }

        public List<T> LoadItems<T>(string sql, List<T> target = null) { return LoadFirstColumn<T, List<T>>(sql, target ?? new List<T>()); }

        public List<T> LoadRecords<T>(string sql, List<T> target = null) { return LoadFirstColumn<T, List<T>>(sql, target ?? new List<T>()); }

        public List<T> LoadEntries<T>(string sql, List<T> target = null) { return LoadFirstColumn<T, List<T>>(sql, target ?? new List<T>()); }

        #endregion

        #region schema

        public DataTable GetTable(string tableName)
        {
            // The whole name goes through EscapeName as one identifier; ReadTable and GetRowCount
            // build qualified names through FormatFilter instead.
            return QueryTable("SELECT * FROM " + EscapeName(tableName));
        }

        public DataTable GetSchema(DBSchemaType schemaType)
        {
            // The enum member's name is used as the schema collection name, so it must be one the
            // provider knows.
            return this.connection.GetSchema(schemaType.ToString());
        }

        public DataTable GetSchemaRestricted(DBSchemaType schemaType, string[] restrictions)
        {
            return this.connection.GetSchema(schemaType.ToString(), restrictions);
        }

        public DataTable ReadTable(string databaseName, string schemaName, string tableName, CommandBehavior behavior = CommandBehavior.KeyInfo)
        {
            DataTable table = new DataTable(tableName);
            // KeyInfo by default makes the loaded table carry primary-key information from the
            // reader.
            using (DbDataReader reader = Ready("SELECT * FROM " + FormatFilter(databaseName, schemaName, tableName)).ExecuteReader(behavior))
            {
                table.Load(reader);
            }
            return table;
        }

        public DataTable ReadTableSchema(string schemaName, string tableName, CommandBehavior behavior = CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo)
        {
            // With SchemaOnly the table gets its columns and keys but no rows; the null database
            // makes FormatFilter leave the catalog out.
            return ReadTable(null, schemaName, tableName, behavior);
        }

        public DataTable GetSchemaTable(string databaseName, string schemaName, string tableName)
        {
            // The result is the reader's schema table, with one row per column of the queried
            // table.
            using (DbDataReader reader = Ready("SELECT * FROM " + FormatFilter(databaseName, schemaName, tableName)).ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
            {
                return reader.GetSchemaTable();
            }
        }

        public long GetRowCount(string tableName, string schemaName = null, string databaseName = null)
        {
            // The argument order is table, schema, database, the reverse of FormatFilter's.
            return ValueConverter.ConvertTo<long>(ExecuteScalar("SELECT COUNT(*) FROM " + FormatFilter(databaseName, schemaName, tableName)));
        }

        public bool HasColumn(string tableName, string columnName, string schemaName)
        {
            // Matches names case-insensitively against the ColumnName field of each schema row, so
            // "ID" finds a column named "id".
            return GetSchemaTable(null, schemaName, tableName).Rows.Cast<DataRow>()
                .Any(row => string.Equals(row["ColumnName"] as string, columnName, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region SQL text

        /// <summary>
        /// head + columns (or *) + FROM + the clauses that are given.
        /// </summary>
        protected static string BuildSelect(string head, string columns, string from, string where, string groupBy, string having, string orderBy)
        {
            // Null clauses add nothing to the concatenation; with head "SELECT ", columns null,
            // from "`t`", where "a=1" and orderBy "a", the result is "SELECT * FROM `t` WHERE a=1
            // ORDER BY a".
            return head + (string.IsNullOrEmpty(columns) ? "*" : columns) + " FROM " + from
                + (string.IsNullOrEmpty(where) ? null : " WHERE " + where)
                + (string.IsNullOrEmpty(groupBy) ? null : " GROUP BY " + groupBy)
                + (string.IsNullOrEmpty(having) ? null : " HAVING " + having)
                + (string.IsNullOrEmpty(orderBy) ? null : " ORDER BY " + orderBy);
        }

        /// <summary>
        /// Escaped names joined by ","; "" for none.
        /// </summary>
        public string JoinNames(IEnumerable<string> names)
        {
            // Each name is quoted by the dialect; in MySQL, ["a","b"] gives "`a`,`b`".
            return names == null ? string.Empty : string.Join(",", names.Select(EscapeName));
        }

        /// <summary>
        /// The escaped column list joined by ",".
        /// </summary>
        public string JoinValues(IEnumerable<string> values)
        {
            // The values are quoted as identifiers, exactly as in JoinNames.
            return JoinNames(values);
        }

        #endregion

        #region properties

        public int CommandTimeout
        {
            // For example, with no options the result is 30, with a timeout of 0 it is also 30,
            // and with 45 it is 45.
            get { return this.options != null && this.options.CommandTimeout > 0 ? this.options.CommandTimeout : 30; }
        }

        public bool IsOpen
        {
            // False before the first connect, after Close, or when the driver reports any state
            // other than Open.
            get { return this.connection != null && this.connection.State == ConnectionState.Open; }
        }

        public bool AutoCommit
        {
            get { return this.autoCommit; }
        }

        /// <summary>
        /// The connection is open and alive.
        /// </summary>
        public bool IsReadOnly
        {
            // The same test as IsOpen.
            get { return IsOpen; }
        }

        public string ServerName
        {
            get { return this.server; }
        }

        public string DatabaseName
        {
            // When connected, the driver's current database, which follows SelectDatabase;
            // otherwise the name given to ConnectWithCredentials.
            get { return this.connection != null ? this.connection.Database : this.database; }
        }

        public string UserName
        {
            get { return this.userName; }
        }

        public string Password
        {
            get { return this.password; }
        }

        public string DataSource
        {
            // When connected, the driver's data source; otherwise the server text given to
            // ConnectWithCredentials.
            get { return this.connection != null ? this.connection.DataSource : this.server; }
        }

        public string ProviderName
        {
            // The namespace of the factory's type, for example "MySqlConnector".
            get { return this.factory.GetType().Namespace; }
        }

        public string ConnectionString
        {
            get { return this.connectionString; }
        }

        public string Description
        {
            // When closed, the server-version part is null, so the text is the version name
            // followed by a space.
            get { return Version + " " + (this.connection != null ? this.connection.ServerVersion : null); }
        }

        public bool SupportsTransactions
        {
            // The Formatter, PasswordService, Authenticator and ReportService services that follow
            // always return null from this class.
            get { return true; }
        }

        public IFormatter Formatter
        {
            get { return null; }
        }

        public IPasswordService PasswordService
        {
            get { return null; }
        }

        public IAuthenticator Authenticator
        {
            get { return null; }
        }

        public IReportService ReportService
        {
            get { return null; }
        }

        #endregion
    }
}
