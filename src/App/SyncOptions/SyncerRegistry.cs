/*
 * Keeps a fixed table that maps each syncer's descriptive info to its implementation type, and
 * offers one-shot database operations that look a syncer up by name. Every operation follows the
 * same path: resolve the type from SyncAddress.SyncerName, instantiate it with Activator, connect
 * once through ConnectToAddress, run a single query, and dispose the instance when the using block
 * ends. No connection outlives a call, so callers need no setup or ordering between calls. The
 * OperationResult methods report an unknown syncer, a failed connection and any thrown exception
 * as result codes rather than letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Data;

using App.DataAccess;
using App.Models;
using App.SyncServices;
using DataConnector.SqlServer;
using DataConnector.MySql;
using TorlaLia.DataConnector;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;

namespace App.SyncOptions
{
    public static class SyncerRegistry
    {
        /// <summary>
        /// Keyed by the info object each syncer reports about itself, so name lookups scan the
        /// keys; filled once in the static constructor and only read afterwards.
        /// </summary>
        private readonly static Dictionary<DBSyncerInfo, Type> syncerTypes;

        /// <summary>
        /// Each syncer is constructed once here only to read its info; GetSyncerInfo builds a new
        /// object and does not touch a connection.
        /// </summary>
        static SyncerRegistry()
        {
            syncerTypes = new Dictionary<DBSyncerInfo, Type>();
            // Dictionary.Add throws on a key that compares equal to an existing one, which would
            // make the whole type initializer fail and every later use of this class throw.
            syncerTypes.Add(new MsSqlSyncer().GetSyncerInfo(), typeof(MsSqlSyncer));
            syncerTypes.Add(new MySqlSyncProvider().GetSyncerInfo(), typeof(MySqlSyncProvider));
        }

        /// <summary>
        /// Copies the keys into a new collection in the dictionary's enumeration order, so callers
        /// can modify the result without affecting the registry.
        /// </summary>
        public static DBSyncerInfoColl GetDbSyncerInfos()
        {
            DBSyncerInfoColl syncerList = new DBSyncerInfoColl();
            foreach (KeyValuePair<DBSyncerInfo, Type> syncer in syncerTypes)
            {
                syncerList.Add(syncer.Key);
            }
            return syncerList;
        }

        /// <summary>
        /// A fresh instance is created per registered type because validation info comes from an
        /// instance method; such an instance has no connector yet, so disposing it does nothing.
        /// </summary>
        public static SyncAddressValidInfoColl GetAddressValidInfos()
        {
            SyncAddressValidInfoColl validInfo = new SyncAddressValidInfoColl();
            foreach (Type syncer in syncerTypes.Values)
            {
                using (ISyncSession helper = Activator.CreateInstance(syncer) as ISyncSession)
                    validInfo.Add(helper.GetAddressValidation());
            }
            return validInfo;
        }
        /// <summary>
        /// Same per-type instantiate, query and dispose pattern as GetAddressValidInfos, collecting
        /// each syncer's encoding collection instead.
        /// </summary>
        public static SyncAddressEncodingInfoSet GetAddressEncodingInfos()
        {
            SyncAddressEncodingInfoSet validInfo = new SyncAddressEncodingInfoSet();
            foreach (Type syncer in syncerTypes.Values)
            {
                using (ISyncSession helper = Activator.CreateInstance(syncer) as ISyncSession)
                    validInfo.Add(helper.GetEncodingInfo());
            }
            return validInfo;
        }
        /// <summary>
        /// The first key whose Name matches wins; an unknown or null name falls through to
        /// DBVersion.Unknown instead of throwing.
        /// </summary>
        public static DBVersion FindDbVersionByName(string syncerName)
        {
            foreach (KeyValuePair<DBSyncerInfo, Type> syncer in syncerTypes)
            {
                // Names are compared with StringHelper._EqualsIc against the values set in each
                // syncer's GetSyncerInfo, for example "MSSQL-SYNCER".
                if (StringHelper._EqualsIc(syncer.Key.Name, syncerName, true))
                    return syncer.Key.DBType;
            }
            return DBVersion.Unknown;
        }
        /// <summary>
        /// Returns null rather than throwing when no key matches, which CreateSyncerByName and the
        /// public operations turn into their "not found" results.
        /// </summary>
        public static Type FindSyncerTypeByName(string syncerName)
        {
            foreach (KeyValuePair<DBSyncerInfo, Type> syncer in syncerTypes)
            {
                if (StringHelper._EqualsIc(syncer.Key.Name, syncerName, true))
                    return syncer.Value;
            }
            return null;
        }
        /// <summary>
        /// A new, unconnected session on each call; the caller owns it and must dispose it.
        /// </summary>
        internal static ISyncSession CreateSyncerByName(string syncerName)
        {
            Type t = FindSyncerTypeByName(syncerName);
            if (t == null) return null;
            return Activator.CreateInstance(t) as ISyncSession;
        }
        public static bool CheckDatabaseExists(SyncAddress syncAddress, string dbo, int connTimeout)
        {
            // A using statement accepts a null resource, so returning from inside it when no
            // syncer matched is allowed.
            using (ISyncSession helper = CreateSyncerByName(syncAddress.SyncerName))
            {
                if (helper == null) return false;
                ConnectionOptions connconfig = new ConnectionOptions(connTimeout, syncAddress.DBCharset, syncAddress.ConnectionComplex);
                // Clears the caller's catalog so the connection is made at server level; the
                // SyncAddress passed in stays modified after the call.
                syncAddress.DbCatalog = null;
                // One attempt only; returns false both when the connection fails and when
                // HasSyncName finds nothing, so the two cases cannot be told apart.
                if (SyncConnectResultCode.SUCC == helper.ConnectToAddress(syncAddress, connconfig, 1).Code)
                {
                    return helper.HasSyncName(dbo);
                }
            }
            return false;
        }
        /// <summary>
        /// Unlike the methods below, exceptions from creating or connecting the syncer are not
        /// caught here and reach the caller.
        /// </summary>
        public static SyncConnectResult Connect(SyncAddress syncAddress, int connTimeout)
        {
            using (ISyncSession helper = CreateSyncerByName(syncAddress.SyncerName))
            {
                // The syncer name is passed as the message argument so the unsupported result can
                // say which name was not found.
                if (helper == null)
                    return new SyncConnectResult(SyncConnectResultCode.SYNCER_CHECK_CONN_IMPL_UNSUPPORT, new string[] { syncAddress.SyncerName });
                ConnectionOptions connconfig = new ConnectionOptions(connTimeout, syncAddress.DBCharset, syncAddress.ConnectionComplex);
                return helper.ConnectToAddress(syncAddress, connconfig, 1);
            }
        }
        /// <summary>
        /// Lists the databases on the server; like CheckDatabaseExists it clears the address's
        /// catalog first, so the caller's SyncAddress is changed.
        /// </summary>
        public static OperationResult<string[]> GetDatabaseNames(SyncAddress syncAddress, int connTimeout)
        {
            try
            {
                // Created outside the using so the null case can return a "not found" result
                // without an instance to dispose.
                ISyncSession syncerimplinstance = CreateSyncerByName(syncAddress.SyncerName);
                if (syncerimplinstance != null)
                {
                    using (ISyncSession helper = syncerimplinstance)
                    {
                        ConnectionOptions connconfig = new ConnectionOptions(connTimeout, syncAddress.DBCharset, syncAddress.ConnectionComplex);
                        syncAddress.DbCatalog = null;
                        SyncConnectResult connres = syncerimplinstance.ConnectToAddress(syncAddress, connconfig, 1);
                        if (connres.Code == SyncConnectResultCode.SUCC)
                        {
                            // GetSyncNames returns null when the session is not ready or the
                            // server reports no databases, so a SUCC result can still carry null
                            // data.
                            return new OperationResult<string[]>(OperationResultCode.SUCC, syncerimplinstance.GetSyncNames());
                        }
                        else
                        {
                            // The cast reuses the numeric value of
                            // SyncMethodResultCode.CHECK_CONN_FAIL as an OperationResultCode, and
                            // the formatted connect result becomes the message argument.
                            return OperationResult<string[]>.CreateResult((OperationResultCode)SyncMethodResultCode.CHECK_CONN_FAIL, new string[] { ConnectResultFormatter.ToStringWithRes(connres, null, null, null) });
                        }
                    }
                }
                else
                {
                    // Enum member spelled SutiableSyncerNotFound; the unmatched name is returned
                    // as its argument.
                    return OperationResult<string[]>.CreateResult(OperationResultCode.SutiableSyncerNotFound, new string[] { syncAddress.SyncerName });
                }
            }
            catch (Exception ex)
            {
                // Catches anything from instantiation, connecting or the query, including failures
                // raised while disposing the session.
                return new OperationResult<string[]>(ex);
            }
        }
        /// <summary>
        /// 获取DB对象（表/视图）的结构信息
        /// </summary>
        public static OperationResult<DBStructInfo> GetStructInfo(SyncAddress syncAddress, int connTimeout, bool isGetTable, bool isGetView, string queryCatalog, string queryDbo, bool filterSystemObj)
        {
            try
            {
                ISyncSession syncerimplinstance = CreateSyncerByName(syncAddress.SyncerName);
                if (syncerimplinstance != null)
                {
                    using (ISyncSession helper = syncerimplinstance)
                    {
                        ConnectionOptions connconfig = new ConnectionOptions(connTimeout, syncAddress.DBCharset, syncAddress.ConnectionComplex);
                        // Here the address's DbCatalog is left as the caller set it, so the
                        // connection opens against that catalog rather than at server level.
                        SyncConnectResult connres = syncerimplinstance.ConnectToAddress(syncAddress, connconfig, 1);
                        if (connres.Code == SyncConnectResultCode.SUCC)
                        {
                            // Tables and views are read only when their flags are set; with both
                            // flags false the result is an empty DBStructInfo, still reported as
                            // SUCC.
                            DBStructInfo result = syncerimplinstance.GetStructInfo(isGetTable, isGetView, queryCatalog, queryDbo, filterSystemObj);
                            return new OperationResult<DBStructInfo>(OperationResultCode.SUCC, result);
                        }
                        else
                        {
                            return OperationResult<DBStructInfo>.CreateResult((OperationResultCode)SyncMethodResultCode.CHECK_CONN_FAIL, new string[] { ConnectResultFormatter.ToStringWithRes(connres, null, null, null) });
                        }
                    }
                }
                else
                {
                    return OperationResult<DBStructInfo>.CreateResult(OperationResultCode.SutiableSyncerNotFound, new string[] { syncAddress.SyncerName });
                }
            }
            catch (Exception ex)
            {
                return new OperationResult<DBStructInfo>(ex);
            }
        }
        /// <summary>
        /// 获取DB容器（表/视图）的列结构信息
        /// </summary>
        public static OperationResult<DBColumnStructInfoColl> GetColumnStructInfos(SyncAddress syncAddress, int connTimeout, string catalogName, string dboName, string tableViewName)
        {
            try
            {
                ISyncSession syncerimplinstance = CreateSyncerByName(syncAddress.SyncerName);
                if (syncerimplinstance != null)
                {
                    using (ISyncSession helper = syncerimplinstance)
                    {
                        ConnectionOptions connconfig = new ConnectionOptions(connTimeout, syncAddress.DBCharset, syncAddress.ConnectionComplex);
                        SyncConnectResult connres = syncerimplinstance.ConnectToAddress(syncAddress, connconfig, 1);
                        if (connres.Code == SyncConnectResultCode.SUCC)
                        {
                            // Passes false for includeExtra; a table with no columns gives an
                            // empty collection, not null.
                            DBColumnStructInfoColl result = syncerimplinstance.GetColumnStructs(catalogName, dboName, tableViewName, false);
                            return new OperationResult<DBColumnStructInfoColl>(OperationResultCode.SUCC, result);
                        }
                        else
                        {
                            return OperationResult<DBColumnStructInfoColl>.CreateResult((OperationResultCode)SyncMethodResultCode.CHECK_CONN_FAIL, new string[] { ConnectResultFormatter.ToStringWithRes(connres, null, null, null) });
                        }
                    }
                }
                else
                {
                    return OperationResult<DBColumnStructInfoColl>.CreateResult(OperationResultCode.SutiableSyncerNotFound, new string[] { syncAddress.SyncerName });
                }
            }
            catch (Exception ex)
            {
                return new OperationResult<DBColumnStructInfoColl>(ex);
            }
        }
        /// <summary>
        /// 获取DB容器（表/视图）的行数
        /// </summary>
        public static OperationResult<long[]> GetRecordCounts(SyncAddress syncAddress, int connTimeout, string[] lstContiner)
        {
            // Each entry in lstContiner is expected to hold catalog, schema and object name joined
            // by the separator GetLongIds splits on, and the counts come back in the same order.
            try
            {
                ISyncSession syncerimplinstance = CreateSyncerByName(syncAddress.SyncerName);
                if (syncerimplinstance != null)
                {
                    using (ISyncSession helper = syncerimplinstance)
                    {
                        ConnectionOptions connconfig = new ConnectionOptions(connTimeout, syncAddress.DBCharset, syncAddress.ConnectionComplex);
                        SyncConnectResult connres = syncerimplinstance.ConnectToAddress(syncAddress, connconfig, 1);
                        if (connres.Code == SyncConnectResultCode.SUCC)
                        {
                            // An entry whose count query fails yields Int32.MaxValue in its slot
                            // instead of failing the whole call.
                            long[] result = syncerimplinstance.GetLongIds(lstContiner);
                            return new OperationResult<long[]>(OperationResultCode.SUCC, result);
                        }
                        else
                        {
                            return OperationResult<long[]>.CreateResult((OperationResultCode)SyncMethodResultCode.CHECK_CONN_FAIL, new string[] { ConnectResultFormatter.ToStringWithRes(connres, null, null, null) });
                        }
                    }
                }
                else
                {
                    return OperationResult<long[]>.CreateResult(OperationResultCode.SutiableSyncerNotFound, new string[] { syncAddress.SyncerName });
                }
            }
            catch (Exception ex)
            {
                return new OperationResult<long[]>(ex);
            }
        }
        /// <summary>
        /// 抽样查询DB容器（表/视图）的样本数据
        /// </summary>
        public static OperationResult<System.Data.DataTable> QueryDataTable(SyncAddress syncAddress, int connTimeout, uint sampleRowTop, string catalogName, string dboName, string tableViewName, string[] colExcludedList)
        {
            try
            {
                // Reads a row sample, leaving out the columns named in colExcludedList.
                ISyncSession syncerimplinstance = CreateSyncerByName(syncAddress.SyncerName);
                if (syncerimplinstance != null)
                {
                    using (ISyncSession helper = syncerimplinstance)
                    {
                        ConnectionOptions connconfig = new ConnectionOptions(connTimeout, syncAddress.DBCharset, syncAddress.ConnectionComplex);
                        SyncConnectResult connres = syncerimplinstance.ConnectToAddress(syncAddress, connconfig, 1);
                        if (connres.Code == SyncConnectResultCode.SUCC)
                        {
                            // sampleRowTop is cast to int inside ReadSyncTable; in an unchecked
                            // context a value such as 3000000000 wraps to -1294967296.
                            System.Data.DataTable result = syncerimplinstance.ReadSyncTable(sampleRowTop, catalogName, dboName, tableViewName, colExcludedList);
                            return new OperationResult<System.Data.DataTable>(OperationResultCode.SUCC, result);
                        }
                        else
                        {
                            return OperationResult<System.Data.DataTable>.CreateResult((OperationResultCode)SyncMethodResultCode.CHECK_CONN_FAIL, new string[] { ConnectResultFormatter.ToStringWithRes(connres, null, null, null) });
                        }
                    }
                }
                else
                {
                    return OperationResult<System.Data.DataTable>.CreateResult(OperationResultCode.SutiableSyncerNotFound, new string[] { syncAddress.SyncerName });
                }
            }
            catch (Exception ex)
            {
                return new OperationResult<System.Data.DataTable>(ex);
            }
        }
    }
}
