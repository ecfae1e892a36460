/*
 * Internal contract for one sync endpoint session. It connects by address or connection string
 * with a timeout, validates and resolves addresses, and reads structure and column metadata and
 * sync table data. It also creates the ISyncTable instances that carry out the work.
 */
using App.DataAccess;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using System;
using System.Data;
using System.Threading;

namespace App.SyncServices
{
	/// <summary>
	/// Extends IDisposable, so the owner must dispose the session when done.
	/// </summary>
	internal interface ISyncSession : IDisposable
    {
        IDatabaseConnector Connector { get; }

        DBSyncerInfo GetSyncerInfo();

        SyncAddressValidInfo GetAddressValidation();

        SyncAddressEncodingInfoColl GetEncodingInfo();

        SyncConnectResult ConnectToAddress(SyncAddress address, ConnectionOptions options, int timeout);

        SyncConnectResult ConnectToString(string connectionString, ConnectionOptions options, int timeout);

        string ResolveAddress(SyncAddress address, ConnectionOptions options, string databaseName);

        /// <summary>
        /// Try pattern: the bool result tells whether the out session holds a usable value.
        /// </summary>
        bool TryGetSession(out object session);

        string[] GetSyncNames();

        bool HasSyncName(string name);

        DBStructInfo GetStructInfo(bool includeTables, bool includeViews, string databaseName, string schemaName, bool refresh);

        DBColumnStructInfoColl GetColumnStructs(string databaseName, string schemaName, string tableName, bool includeKeys);

        DataTable ReadSyncTable(uint id, string databaseName, string schemaName, string tableName, string[] columns);

        long[] GetLongIds(string[] values);

        void Reset();

        /// <summary>
        /// Takes a CancellationTokenSource rather than a token, so the returned table can both
        /// observe and request cancellation.
        /// </summary>
        ISyncTable CreateSyncState(CancellationTokenSource cancellation);
    }
}
