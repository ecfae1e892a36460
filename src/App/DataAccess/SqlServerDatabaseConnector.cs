/*
 * Builds SQL Server connection strings from a server, a database and ConnectionOptions, maps
 * SqlException numbers to connect result codes, and supplies SQL Server syntax for names, filters,
 * date literals and SELECT heads. NewBuilder sets the shared keys. CreateConnectionString adds a
 * SQL login and GetConnectionInfo adds integrated security, and both results pass through
 * AppendComplex for the address's extra text.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.Entity;
using TorlaLia.DataConnector.Entity.ConnectionComplex;

namespace App.DataAccess
{
    /// <summary>
    /// SQL Server through the framework's System.Data.SqlClient.
    /// </summary>
    public class SqlServerDatabaseConnector : DatabaseConnectorBase
    {
        public SqlServerDatabaseConnector()
            : base(SqlClientFactory.Instance)
        {
        }

        public override string CreateConnectionString(string server, string database, string userName, string password, ConnectionOptions options)
        {
            SqlConnectionStringBuilder builder = NewBuilder(server, database, options);
            // A null user name or password becomes an empty value rather than leaving the key
            // unset.
            builder.UserID = userName ?? string.Empty;
            builder.Password = password ?? string.Empty;
            return AppendComplex(builder, options);
        }

        public override string GetConnectionInfo(string server, string database, ConnectionOptions options)
        {
            SqlConnectionStringBuilder builder = NewBuilder(server, database, options);
            // No user name or password is set, so the current Windows account logs on.
            builder.IntegratedSecurity = true;
            return AppendComplex(builder, options);
        }

        public override DBConnectResult TestConnection(string server, string database, ConnectionOptions options)
        {
            // The test uses the integrated-security string, so no SQL login is involved.
            return ConnectTo(GetConnectionInfo(server, database, options), options);
        }

        private static SqlConnectionStringBuilder NewBuilder(string server, string database, ConnectionOptions options)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
            builder.DataSource = server ?? string.Empty;
            // A null or empty database leaves Initial Catalog unset, so the login's default
            // database applies.
            if (!string.IsNullOrEmpty(database)) builder.InitialCatalog = database;
            if (options != null)
            {
                // A zero or negative timeout keeps the builder's default; pooling follows
                // Boolean_0 only when options are given.
                if (options.ConnectTimeout > 0) builder.ConnectTimeout = options.ConnectTimeout;
                builder.Pooling = options.Boolean_0;
            }
            return builder;
        }

        /// <summary>
        /// The address's own connection text (Connection_SQLServer), when enabled, is appended.
        /// </summary>
        private static string AppendComplex(SqlConnectionStringBuilder builder, ConnectionOptions options)
        {
            Connection_SQLServer complex = options == null ? null : options.ConnectionComplex as Connection_SQLServer;
            // Missing, disabled or empty extra text returns the builder's string unchanged;
            // otherwise the text follows a ';', e.g. "...;Encrypt=True".
            if (complex == null || !complex.Enabled || string.IsNullOrEmpty(complex.Text)) return builder.ConnectionString;
            return builder.ConnectionString + ";" + complex.Text;
        }

        protected override DBConnectResultCode GetConnectFailCode(Exception exception)
        {
            SqlException sqlException = exception as SqlException;
            // A failure that is not a SqlException switches on 0, so it falls to CONNECT_FAIL, as
            // does every number not listed.
            switch (sqlException == null ? 0 : sqlException.Number)
            {
                case 18456: return DBConnectResultCode.LOGIN_FAIL;
                case 4060: return DBConnectResultCode.DATABASE_NOT_EXIST;
                case -2: return DBConnectResultCode.TIMEOUT;
                default: return DBConnectResultCode.CONNECT_FAIL;
            }
        }

        /// <summary>
        /// Major 8, 9, 10, 11 give SQL_2000 to SQL_2012; 12 and later give SQL_2014, the newest
        /// the syncer knows.
        /// </summary>
        public override object GetNativeConnection()
        {
            // Takes the text before the first dot of the server version, e.g. "11.0.2100.60" gives
            // 11 and SQL_2012. A non-numeric head makes int.Parse throw, and majors below 8 give
            // UNKNOWN.
            int major = int.Parse(GetServerVersion().Split('.')[0], CultureInfo.InvariantCulture);
            switch (major)
            {
                case 8: return DBMSSqlVersion2.SQL_2000;
                case 9: return DBMSSqlVersion2.SQL_2005;
                case 10: return DBMSSqlVersion2.SQL_2008;
                case 11: return DBMSSqlVersion2.SQL_2012;
                default: return major >= 12 ? DBMSSqlVersion2.SQL_2014 : DBMSSqlVersion2.UNKNOWN;
            }
        }

        public override TimeSpan GetTimeout()
        {
            // Minutes from the server's UTC clock to its local clock, e.g. 480 on a server at
            // UTC+8 gives an 8-hour span; west of UTC the span is negative.
            return TimeSpan.FromMinutes(Convert.ToInt32(ExecuteScalar("SELECT DATEDIFF(minute, GETUTCDATE(), GETDATE())"), CultureInfo.InvariantCulture));
        }

        public override string EscapeName(string name)
        {
            // An already bracketed name passes unchanged; any other is wrapped with each ']'
            // doubled, so a]b becomes [a]]b]. A lone "[" is wrapped as [[].
            if (name.Length > 1 && name.StartsWith("[") && name.EndsWith("]")) return name;
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// [catalog].[schema].[table]; [catalog]..[table] without a schema, [schema].[table]
        /// without a catalog.
        /// </summary>
        public override string FormatFilter(string catalogName, string schemaName, string tableName)
        {
            string schema = string.IsNullOrEmpty(schemaName) ? string.Empty : EscapeName(schemaName);
            // Without a catalog the result is [s].[t], or just [t] when the schema is empty too.
            if (string.IsNullOrEmpty(catalogName)) return schema.Length == 0 ? EscapeName(tableName) : schema + "." + EscapeName(tableName);
            return EscapeName(catalogName) + "." + schema + "." + EscapeName(tableName);
        }

        public override string FormatDate(DateTime value)
        {
            // The escaped quotes make a quoted literal such as '...T14:05:09.123', with invariant
            // digits and a literal T between date and time.
            return value.ToString("\\'yyyy-MM-ddTHH:mm:ss.fff\\'", CultureInfo.InvariantCulture);
        }

        public override string BuildErrorMessage(int? top, string columns, string from, string where = null, string groupBy = null, string having = null, string orderBy = null)
        {
            // A null or negative top gives a plain "SELECT "; otherwise top 10 gives "SELECT TOP
            // 10 ", and 0 stays as TOP 0.
            return BuildSelect(top == null || top < 0 ? "SELECT " : "SELECT TOP " + top + " ", columns, from, where, groupBy, having, orderBy);
        }

        public override bool HasTable(string databaseName)
        {
            // Counts the databases of that name in master.dbo.sysdatabases; any count other than
            // "0" gives true.
            return ExecuteWithParams("SELECT COUNT(*) FROM master.dbo.sysdatabases WHERE name=@p0", databaseName).Rows[0][0].ToString() != "0";
        }

        public override long GetErrorCode(Exception exception)
        {
            SqlException sqlException = exception as SqlException;
            return sqlException == null ? 0 : sqlException.Number;
        }

        public override DBVersion Version
        {
            get { return DBVersion.SQLServer; }
        }

        public override string DefaultSchema
        {
            get { return "dbo"; }
        }
    }
}
