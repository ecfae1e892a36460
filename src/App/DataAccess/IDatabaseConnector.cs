/*
 * Contract for a database connection wrapper. It connects from separate parts, from a connection
 * string or with defaults, then runs SQL into tables, data sets, readers, XML readers, scalars or
 * typed collections. It also reads schema and formats names, filters, dates and values. Most query
 * operations come in pairs, one taking raw SQL text and one taking a QueryCommand. Events report
 * state changes and errors, and the formatter, password, authentication and report services are
 * exposed as read-only properties.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Xml;
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.Entity;
using App.DataServices;

namespace App.DataAccess
{
    /// <summary>
    /// Extends IDisposable, so whoever creates a connector is responsible for disposing it.
    /// </summary>
    public interface IDatabaseConnector : IDisposable
    {
        /// <summary>
        /// Uses StateChangedHandler, whose isStart flag tells the two notices apart.
        /// </summary>
        event StateChangedHandler StateChanged;

        event ErrorHandler ErrorOccurred;

        void SelectDatabase(string databaseName);

        string CreateConnectionString(string server, string database, string userName, string password, ConnectionOptions options);

        DBConnectResult ConnectWithCredentials(string server, string database, string userName, string password, ConnectionOptions options);

        DBConnectResult ConnectTo(string connectionString, ConnectionOptions options);

        DBConnectResult Connect();

        DBConnectResult ConnectDefault();

        string GetConnectionInfo(string server, string database, ConnectionOptions options);

        /// <summary>
        /// Takes no user name or password, unlike ConnectWithCredentials.
        /// </summary>
        DBConnectResult TestConnection(string server, string database, ConnectionOptions options);

        bool IsConnected();

        string GetServerVersion();

        /// <summary>
        /// Returns object, so callers must cast the result to the provider's own connection type.
        /// </summary>
        object GetNativeConnection();

        /// <summary>
        /// Both parameters are optional, with null text and isStoredProcedure false by default.
        /// </summary>
        QueryCommand CreateCommand(string commandText = null, bool isStoredProcedure = false);

        DbDataAdapter CreateDataAdapter();

        DbCommandBuilder CreateCommandBuilder();

        TimeSpan GetTimeout();

        DataTable GetTable(string tableName);

        DataTable GetSchema(DBSchemaType schemaType);

        DataTable GetSchemaRestricted(DBSchemaType schemaType, string[] restrictions);

        /// <summary>
        /// The default KeyInfo behavior asks the provider for column and primary key metadata along
        /// with the rows.
        /// </summary>
        DataTable ReadTable(string databaseName, string schemaName, string tableName, CommandBehavior behavior = CommandBehavior.KeyInfo);

        /// <summary>
        /// The default SchemaOnly plus KeyInfo yields column and key metadata without reading any
        /// rows.
        /// </summary>
        DataTable ReadTableSchema(string schemaName, string tableName, CommandBehavior behavior = CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo);

        DataSet ExecuteDataSet(string sql);

        DataSet ExecuteCommandDataSet(QueryCommand command);

        DataTable ExecuteTable(string sql);

        DataTable ExecuteCommandTable(QueryCommand command);

        DataSet QueryDataSet(string sql);

        DataSet QueryCommandDataSet(QueryCommand command);

        DataTable QueryTable(string sql);

        DataTable QueryCommandTable(QueryCommand command);

        /// <summary>
        /// target is optional and typed like the result, so a caller can supply an existing
        /// collection; it defaults to null.
        /// </summary>
        HashSet<T> LoadSet<T>(string sql, HashSet<T> target = null);

        HashSet<T> LoadUniqueSet<T>(string sql, HashSet<T> target = null);

        List<T> LoadList<T>(string sql, List<T> target = null);

        List<T> LoadItems<T>(string sql, List<T> target = null);

        List<T> LoadRecords<T>(string sql, List<T> target = null);

        List<T> LoadEntries<T>(string sql, List<T> target = null);

        /// <summary>
        /// params lets values be passed as separate arguments or as one array; with none, the array
        /// is empty rather than null.
        /// </summary>
        DataTable ExecuteWithParams(string sql, params string[] parameters);

        /// <summary>
        /// transaction defaults to null, so a call without it is not tied to a DbTransaction from
        /// BeginTransaction.
        /// </summary>
        int ExecuteNonQuery(string sql, DbTransaction transaction = null);

        int ExecuteCommandNonQuery(QueryCommand command);

        IDataReader ExecuteReader(string sql);

        IDataReader ExecuteCommandReader(QueryCommand command);

        XmlReader ExecuteXmlReader(string sql);

        XmlReader ExecuteCommandXmlReader(QueryCommand command);

        object ExecuteScalar(string sql);

        object ExecuteCommandScalar(QueryCommand command);

        object ExecuteBatchScalar(QueryCommand[] commands);

        void RunCommand(QueryCommand command);

        QueryCommand CombineCommands(QueryCommand[] commands);

        string EscapeName(string name);

        string JoinNames(IEnumerable<string> names);

        string FormatFilter(string columnName, string op, string value);

        string FormatDate(DateTime value);

        string JoinValues(IEnumerable<string> values);

        DataTable GetSchemaTable(string databaseName, string schemaName, string tableName);

        /// <summary>
        /// Returns long while BuildErrorMessage takes int?, so passing a code from one to the other
        /// needs an explicit narrowing cast.
        /// </summary>
        long GetErrorCode(Exception exception);

        /// <summary>
        /// errorCode is nullable for messages without a code; the location parts after sql are
        /// optional and default to null.
        /// </summary>
        string BuildErrorMessage(int? errorCode, string message, string sql, string databaseName = null, string schemaName = null, string tableName = null, string columnName = null);

        /// <summary>
        /// schemaName and databaseName follow tableName and are optional, so a call with only a
        /// table name leaves both null.
        /// </summary>
        long GetRowCount(string tableName, string schemaName = null, string databaseName = null);

        int CommandTimeout { get; }

        bool IsOpen { get; }

        bool AutoCommit { get; }

        bool IsReadOnly { get; }

        string ServerName { get; }

        DBVersion Version { get; }

        string DatabaseName { get; }

        string UserName { get; }

        string Password { get; }

        string DataSource { get; }

        string ProviderName { get; }

        string ConnectionString { get; }

        string Description { get; }

        bool SupportsTransactions { get; }

        string DefaultSchema { get; }

        bool HasTable(string tableName);

        void SetAutoCommit(bool autoCommit);

        /// <summary>
        /// Here schemaName comes last and is required, unlike GetRowCount, where it is optional.
        /// </summary>
        bool HasColumn(string tableName, string columnName, string schemaName);

        bool IsSameConnection(object other);

        IFormatter Formatter { get; }

        IPasswordService PasswordService { get; }

        IAuthenticator Authenticator { get; }

        IReportService ReportService { get; }

        /// <summary>
        /// The returned System.Data.Common transaction is the type ExecuteNonQuery accepts in its
        /// transaction parameter.
        /// </summary>
        DbTransaction BeginTransaction();
    }
}
