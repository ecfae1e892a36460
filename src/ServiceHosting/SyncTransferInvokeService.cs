/*
 * Serves the desktop client's contract through one shared instance that takes calls concurrently,
 * so its methods keep no instance state. Address queries pass the caller's SyncAddress and
 * ServiceConfig.QueryDbTimeout to SyncerRegistry and return its result. Project operations by uid
 * go to the SyncProjectTask singleton. CreateNewDatabase is the one method that drives a session
 * itself.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ServiceModel;
using App.DataAccess;
using App.Models;
using App.SyncOptions;
using App.SyncServices;
using Configuration;
using SyncNavigator.ProjectSync;
using TorlaLia.SyncNavigator.CommLib.ClientQuery.SyncService.SyncDB;
using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;

namespace ServiceHosting
{
    /// <summary>
    /// The desktop client's service: each operation is served by the driver registry or the scheduler.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class SyncTransferInvokeService : ISyncTransferInvokeManager
    {
        /// <summary>
        /// Returns the registry's connect result, using the configured query timeout.
        /// </summary>
        public SyncConnectResult TestSyncAddress(SyncAddress addr)
        {
            return SyncerRegistry.Connect(addr, ServiceConfig.QueryDbTimeout);
        }

        public bool CreateNewDatabase(SyncAddress addr, string dbName)
        {
            // The using block disposes the session on every return path inside it.
            using (ISyncSession session = SyncerRegistry.CreateSyncerByName(addr.SyncerName))
            {
                // Null means no syncer is registered under addr.SyncerName.
                if (session == null)
                    return false;
                // The catalog stays cleared for the CheckDatabaseExists call below, which is given
                // dbName on its own.
                addr.DbCatalog = null;
                ConnectionOptions options = new ConnectionOptions(ServiceConfig.QueryDbTimeout, addr.DBCharset, addr.ConnectionComplex);
                // Any result code other than SUCC returns false without trying to create the
                // database.
                if (session.ConnectToAddress(addr, options, 1).Code != SyncConnectResultCode.SUCC)
                    return false;
                try
                {
                    // The name is escaped by the connector's EscapeName before it is joined into
                    // the statement.
                    session.Connector.ExecuteNonQuery("CREATE DATABASE " + session.Connector.EscapeName(dbName));
                }
                catch (DbException)
                {
                    // An existing database, or a name the server refuses: the answer below tells which.
                }
            }
            // The answer comes from this check, not from the CREATE above, so a database that
            // already existed also yields true.
            return SyncerRegistry.CheckDatabaseExists(addr, dbName, ServiceConfig.QueryDbTimeout);
        }

        public OperationResult<string[]> EnumSyncAddressCatalog(SyncAddress addr)
        {
            return SyncerRegistry.GetDatabaseNames(addr, ServiceConfig.QueryDbTimeout);
        }

        public SyncAddressValidInfoColl QueryAllValidatorInfo()
        {
            return SyncerRegistry.GetAddressValidInfos();
        }

        public DBSyncerInfoColl QueryAllSupportedInfo()
        {
            return SyncerRegistry.GetDbSyncerInfos();
        }

        public SyncAddressEncodingInfoSet QueryAllAddrEncodingInfo()
        {
            return SyncerRegistry.GetAddressEncodingInfos();
        }

        public OperationResult<DBStructInfo> QuerySyncAddressDBStruct(SyncAddress addr, bool addTable, bool addView, string filterCatalog, string filterSchema, bool filterSystem)
        {
            return SyncerRegistry.GetStructInfo(addr, ServiceConfig.QueryDbTimeout, addTable, addView, filterCatalog, filterSchema, filterSystem);
        }

        public OperationResult<long[]> QueryAutoSortByTableSize(SyncAddress addr, string[] objectNames)
        {
            return SyncerRegistry.GetRecordCounts(addr, ServiceConfig.QueryDbTimeout, objectNames);
        }

        public OperationResult<DBColumnStructInfoColl> QuerySyncAddressDBTableStruct(SyncAddress addr, string catalog, string schema, string objectName)
        {
            return SyncerRegistry.GetColumnStructInfos(addr, ServiceConfig.QueryDbTimeout, catalog, schema, objectName);
        }

        public OperationResult<DataTable> QuerySyncAddressPreviewData(SyncAddress addr, uint top, string catalog, string schema, string objectName, string[] fields)
        {
            return SyncerRegistry.QueryDataTable(addr, ServiceConfig.QueryDbTimeout, top, catalog, schema, objectName, fields);
        }

        /// <summary>
        /// Returns the scheduler's TryStartTask code for the project.
        /// </summary>
        public SyncInvokeResultCode ManualAddToThreadPool(long uid)
        {
            return ProgressHub<SyncProjectTask>.Instance.TryStartTask(uid);
        }

        /// <summary>
        /// Returns the result of the scheduler's RemoveTask for uid.
        /// </summary>
        public bool ManualChangeSyncProject(long uid)
        {
            return ProgressHub<SyncProjectTask>.Instance.RemoveTask(uid);
        }

        /// <summary>
        /// Returns the scheduler's GetStartResult code for uid.
        /// </summary>
        public SyncInvokeResultCode ManualDelFromThreadPool(long uid)
        {
            return ProgressHub<SyncProjectTask>.Instance.GetStartResult(uid);
        }
    }
}
