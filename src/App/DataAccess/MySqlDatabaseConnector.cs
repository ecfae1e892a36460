/*
 * Connects to MySQL through MySqlConnector, building connection strings from the server text,
 * credentials and options. It also maps the server's errors and versions to the connector's codes
 * and supplies MySQL's dialect: backtick quoting, catalog.table names, quoted date literals and
 * LIMIT. User variables are always switched on, both when a string is built here and when a given
 * string is opened.
 */
using System;
using System.Globalization;
using MySqlConnector;
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.Entity;
using TorlaLia.DataConnector.Entity.ConnectionComplex;

namespace App.DataAccess
{
    /// <summary>
    /// MySQL (and MariaDB) through MySqlConnector. Connection strings allow user variables, as
    /// the dialect's batches use them.
    /// </summary>
    public class MySqlDatabaseConnector : DatabaseConnectorBase
    {
        public MySqlDatabaseConnector()
            : base(MySqlConnectorFactory.Instance)
        {
        }

        /// <summary>
        /// server is "host", "host:port" or "host,port". MySqlConnector always talks utf8mb4 and
        /// takes the charset option without using it; the server converts each column's text.
        /// </summary>
        public override string CreateConnectionString(string server, string database, string userName, string password, ConnectionOptions options)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            // "db1:3307" or "db1,3307" gives host db1 and port 3307; "db1", "a:b:c", or a port
            // that does not parse leaves the whole text as the server.
            string[] hostPort = (server ?? string.Empty).Split(':', ',');
            uint port;
            if (hostPort.Length == 2 && uint.TryParse(hostPort[1].Trim(), out port))
            {
                builder.Server = hostPort[0].Trim();
                builder.Port = port;
            }
            else
            {
                builder.Server = server;
            }
            // A null or empty database is left out, which is how ConnectDefault reaches the
            // server's default.
            if (!string.IsNullOrEmpty(database)) builder.Database = database;
            builder.UserID = userName;
            builder.Password = password;
            if (options != null)
            {
                // Timeouts that are not positive are left out, so the driver's defaults apply.
                if (options.ConnectTimeout > 0) builder.ConnectionTimeout = (uint)options.ConnectTimeout;
                if (options.CommandTimeout > 0) builder.DefaultCommandTimeout = (uint)options.CommandTimeout;
                if (!string.IsNullOrEmpty(options.Charset)) builder.CharacterSet = options.Charset;
                Connection_MySQL complex = options.ConnectionComplex as Connection_MySQL;
                // Pooling stays on only if the options allow it and the ConnectionComplex, when
                // there is one, is pooled; without options the builder's default is kept.
                builder.Pooling = options.Boolean_0 && (complex == null || complex.IsPooled);
                if (complex != null)
                {
                    builder.UseCompression = complex.UseCompression;
                    builder.AllowZeroDateTime = complex.AllowZeroDateTime;
                }
            }
            builder.AllowUserVariables = true;
            return builder.ConnectionString;
        }

        protected override string CompleteConnectionString(string connectionString)
        {
            // Given strings are parsed and completed as well, so strings from ConnectTo callers
            // also allow user variables.
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString);
            builder.AllowUserVariables = true;
            return builder.ConnectionString;
        }

        protected override DBConnectResultCode GetConnectFailCode(Exception exception)
        {
            MySqlException mySqlException = exception as MySqlException;
            // MySQL error 1045 is a denied login and 1049 an unknown database; anything else,
            // including a non-MySqlException (read as 0), is a plain connect failure.
            switch (mySqlException == null ? 0 : mySqlException.Number)
            {
                case 1045: return DBConnectResultCode.LOGIN_FAIL;
                case 1049: return DBConnectResultCode.DATABASE_NOT_EXIST;
                default: return DBConnectResultCode.CONNECT_FAIL;
            }
        }

        /// <summary>
        /// MySQL has no Windows-account login.
        /// </summary>
        public override string GetConnectionInfo(string server, string database, ConnectionOptions options)
        {
            return null;
        }

        public override DBConnectResult TestConnection(string server, string database, ConnectionOptions options)
        {
            // Windows login is refused as unsupported; the message names the case.
            return new DBConnectResult(DBConnectResultCode.CONNECTOR_NOT_SUPPORT, new string[] { "MySQL: Windows account" });
        }

        /// <summary>
        /// Major 4..9 gives MYSQL_4X..MYSQL_9X. MariaDB (10 and later) speaks the MySQL 5 protocol
        /// and SQL, and counts as MYSQL_5X.
        /// </summary>
        public override object GetNativeConnection()
        {
            string version = GetServerVersion();
            // Tested before the split because MariaDB reports majors of 10 and up:
            // "10.6.12-MariaDB" gives MYSQL_5X, "8.0.36" gives MYSQL_8X, and "10.x" without
            // MariaDB gives UNKNOWN.
            if (version.IndexOf("MariaDB", StringComparison.OrdinalIgnoreCase) >= 0) return DBMySqlVersion2.MYSQL_5X;
            switch (version.Split('.')[0])
            {
                case "4": return DBMySqlVersion2.MYSQL_4X;
                case "5": return DBMySqlVersion2.MYSQL_5X;
                case "6": return DBMySqlVersion2.MYSQL_6X;
                case "7": return DBMySqlVersion2.MYSQL_7X;
                case "8": return DBMySqlVersion2.MYSQL_8X;
                case "9": return DBMySqlVersion2.MYSQL_9X;
                default: return DBMySqlVersion2.UNKNOWN;
            }
        }

        public override TimeSpan GetTimeout()
        {
            // The seconds from UTC to the server's local time; a server at UTC+8 gives 28800, that
            // is 8 hours.
            return TimeSpan.FromSeconds(Convert.ToInt64(ExecuteScalar("SELECT TIMESTAMPDIFF(SECOND, UTC_TIMESTAMP(), NOW())"), CultureInfo.InvariantCulture));
        }

        public override string EscapeName(string name)
        {
            // A name already wrapped in backticks passes through; otherwise inner backticks are
            // doubled, so a`b becomes `a``b`.
            if (name.Length > 1 && name.StartsWith("`") && name.EndsWith("`")) return name;
            return "`" + name.Replace("`", "``") + "`";
        }

        /// <summary>
        /// `catalog`.`table`: MySQL has no schema level, so the schema is not used.
        /// </summary>
        public override string FormatFilter(string catalogName, string schemaName, string tableName)
        {
            // ("shop", "dbo", "orders") gives `shop`.`orders`; with no catalog only `orders`
            // remains.
            return string.IsNullOrEmpty(catalogName) ? EscapeName(tableName) : EscapeName(catalogName) + "." + EscapeName(tableName);
        }

        public override string FormatDate(DateTime value)
        {
            // The escaped quotes put the date in a literal: 5 December 2026 14:03:09 gives
            // '2026-12-05 14:03:09'; fractions of a second are dropped.
            return value.ToString("\\'yyyy-MM-dd HH:mm:ss\\'", CultureInfo.InvariantCulture);
        }

        public override string BuildErrorMessage(int? top, string columns, string from, string where = null, string groupBy = null, string having = null, string orderBy = null)
        {
            // A top of 10 appends " LIMIT 10"; 0 appends " LIMIT 0", which returns no rows.
            return BuildSelect("SELECT ", columns, from, where, groupBy, having, orderBy)
                + (top == null || top < 0 ? null : " LIMIT " + top);
        }

        public override bool HasTable(string databaseName)
        {
            // The name is sent as the parameter @p0; the count is compared as text, so any value
            // other than "0" means the database exists.
            return ExecuteWithParams("SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME=@p0", databaseName).Rows[0][0].ToString() != "0";
        }

        public override long GetErrorCode(Exception exception)
        {
            MySqlException mySqlException = exception as MySqlException;
            return mySqlException == null ? 0 : mySqlException.Number;
        }

        public override DBVersion Version
        {
            get { return DBVersion.MySql; }
        }

        public override string DefaultSchema
        {
            // MySQL has no schema level, so the default schema is empty.
            get { return string.Empty; }
        }
    }
}
