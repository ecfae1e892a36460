/*
 * Gives every database syncer a shared implementation of connecting and of schema and data queries
 * over one lazily created IDatabaseConnector, leaving only descriptive info, the database version
 * and dialect objects to subclasses. EnsureClient creates the connector from the subclass's
 * NativeVersion on the first connect or address call, and the query methods then reuse it. Those
 * methods check IsClientReady first and return null, false or an empty result instead of throwing
 * when it is false, so a connect call must come before any query. Reset drops the connector so the
 * next connect builds a new one, and Dispose releases the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorlaLia.DataConnector;
using TorlaLia.DataConnector.Entity;
using ns27;
using App.DataAccess;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using System.Data;
using TorlaLia.DataConnector.DBSchema.Entity;
using App.Models;

namespace App.SyncServices
{
    internal abstract class SyncerBase : IDisposable, ISyncSession
    {
        /// <summary>
        /// Null until EnsureClient runs and again after Reset; every schema and data method reads
        /// this field directly.
        /// </summary>
        private IDatabaseConnector connector;

        public abstract DBSyncerInfo GetSyncerInfo();
        public abstract SyncAddressValidInfo GetAddressValidation();
        public abstract SyncAddressEncodingInfoColl GetEncodingInfo();

        protected abstract DBVersion NativeVersion { get; }

        public abstract bool TryGetSession(out object session);

        public abstract ISyncTable CreateSyncState(System.Threading.CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Requires both a created connector and its IsReadOnly flag to be true; the query methods
        /// below use this as their only guard.
        /// </summary>
        public bool IsClientReady
        {
            get
            {
                return connector != null && connector.IsReadOnly;
            }
        }
        public IDatabaseConnector Connector
        {
            get
            {
                return connector;
            }
        }
        /// <summary>
        /// A retryCount of 0 skips the loop, leaves connectResult null and reports a login failure;
        /// the registry always passes 1.
        /// </summary>
        public SyncConnectResult ConnectToAddress(SyncAddress syncAddress, ConnectionOptions options, int retryCount)
        {
            EnsureClient(NativeVersion);
            DBConnectResult connectResult;
            connectResult = null;
            for (int i = 0; i < retryCount; i++)
            {
                // Windows-account addresses connect without user ID and password; every other
                // method sends the stored credentials.
                if (syncAddress.ConnMethod == SyncAddressConnMethod.WinAccount)
                {
                    connectResult = Connector.TestConnection(syncAddress.ConnAddress, syncAddress.DbCatalog, options);
                }
                else
                {
                    connectResult = Connector.ConnectWithCredentials(syncAddress.ConnAddress, syncAddress.DbCatalog, syncAddress.ConnUserID, syncAddress.ConnUserPwd, options);
                }
                if (connectResult.Code == 0) break;
                // The pause also follows the last failed attempt, so with retryCount 1 a failed
                // login returns only after about 3 seconds.
                System.Threading.Thread.Sleep(3000);
            }
            if (connectResult == null || connectResult.Code != 0)
            {
                return new SyncConnectResult(SyncConnectResultCode.SYNCER_CHECK_CONN_LOGIN_FAIL, new string[] { ConnectResultFormatter.ToStringWithRes(connectResult, null, null, null) });
            }
            else
            {
                return new SyncConnectResult(SyncConnectResultCode.SUCC);
            }
        }
        /// <summary>
        /// Same retry and result mapping as ConnectToAddress, but takes a ready connection string
        /// instead of building one from a SyncAddress.
        /// </summary>
        public SyncConnectResult ConnectToString(string connectionString, ConnectionOptions options, int retryCount)
        {
            EnsureClient(NativeVersion);
            DBConnectResult connectResult;
            connectResult = null;
            for (int i = 0; i < retryCount; i++)
            {
                connectResult = Connector.ConnectTo(connectionString, options);
                if (connectResult.Code == 0) break;
                System.Threading.Thread.Sleep(3000);
            }
            if (connectResult == null || connectResult.Code != 0)
            {
                return new SyncConnectResult(SyncConnectResultCode.SYNCER_CHECK_CONN_LOGIN_FAIL, new string[] { ConnectResultFormatter.ToStringWithRes(connectResult, null, null, null) });
            }
            else
            {
                return new SyncConnectResult(SyncConnectResultCode.SUCC);
            }
        }
        /// <summary>
        /// Builds connection text for the given address without connecting, choosing credential or
        /// Windows-account form the same way ConnectToAddress does.
        /// </summary>
        public string ResolveAddress(SyncAddress syncAddress, ConnectionOptions options, string address)
        {
            EnsureClient(NativeVersion);
            string result;
            if (syncAddress.ConnMethod == SyncAddressConnMethod.WinAccount)
            {
                result = Connector.GetConnectionInfo(address, syncAddress.DbCatalog, options);
            }
            else
            {
                result = Connector.CreateConnectionString(address, syncAddress.DbCatalog, syncAddress.ConnUserID, syncAddress.ConnUserPwd, options);
            }
            return result;
        }
        /// <summary>
        /// Any exception from the IsConnected probe is swallowed so that clearing the reference
        /// always happens; the next EnsureClient then creates a new connector.
        /// </summary>
        public virtual void Reset()
        {
            if (connector != null)
            {
                try { connector.IsConnected(); }
                catch { }
            }
            connector = null;
        }

        /// <summary>
        /// Releases the connector but leaves the field set, so IsClientReady can still report true
        /// after disposal.
        /// </summary>
        public void Dispose()
        {
            if (connector != null) connector.Dispose();
        }
        /// <summary>
        /// Creates the connector only once, so the version passed on later calls is ignored while a
        /// connector exists.
        /// </summary>
        protected void EnsureClient(DBVersion dbVersion)
        {
            if (connector == null)
            {
                connector = DataProviderFactory.CreateConnector(dbVersion, null);
            }
        }
        /// <summary>
        /// Returns null, not an empty array, both when the session is not ready and when the server
        /// lists no databases.
        /// </summary>
        public string[] GetSyncNames()
        {
            if (IsClientReady)
            {
                DBDatabaseInfoColl list;
                IList<string> result = new List<string>();
                list = SchemaReader.Create(connector).GetDatabases();
                if (list != null && list.Count > 0)
                {
                    foreach (DBDatabaseInfo item in list)
                    {
                        result.Add(item.DatabaseName);
                    }
                    return result.ToArray();
                }
            }
            return null;
        }
        public bool HasSyncName(string name)
        {
            if (!IsClientReady)
                return false;
            return connector.HasTable(name);
        }

        public DBStructInfo GetStructInfo(bool isGetTable, bool isGetView, string queryCatalog, string queryDbo, bool filterSystemObj)
        {
            if (!IsClientReady)
                return null;
            DBStructInfo result = new DBStructInfo();
            if (isGetTable)
            {
                result.TableInfo = SchemaReader.Create(connector).GetTables(queryCatalog, queryDbo, filterSystemObj);
            }
            if (isGetView)
            {
                result.ViewInfo = SchemaReader.Create(connector).GetViews(queryCatalog, queryDbo, filterSystemObj);
            }
            return result;
        }

        public DBColumnStructInfoColl GetColumnStructs(String catalogName, String dboName, String tableViewName,bool includeExtra)
        {
            if (!IsClientReady)
                return null;
            DBColumnInfoColl infoColl;
			DBColumnStructInfoColl ouputInfo = new DBColumnStructInfoColl();
            // Both true arguments are passed through to the schema reader along with includeExtra;
            // each returned column is wrapped unchanged in a DBColumnStructInfo.
            infoColl = SchemaReader.Create(connector).GetColumns(catalogName, dboName, tableViewName, true, true, includeExtra);
            if(infoColl != null && infoColl.Count > 0)
            {
                foreach(DBColumnInfo info in infoColl)
                {
                    DBColumnStructInfo tmp = new DBColumnStructInfo();
                    tmp.ColumnInfo = info;
                    ouputInfo.Add(tmp);
                }
            }
            return ouputInfo;
        }

        public DataTable ReadSyncTable(uint topRows, String catalogName, String dboName, String tableViewName, string[] colExcludedList)
        {
            if (!IsClientReady)
                return null;
            // A null or empty exclusion list gives a null select clause; otherwise the connector
            // joins the names into one clause string.
            String selectExpClause = colExcludedList == null || colExcludedList.Length == 0 ? null : connector.JoinValues(colExcludedList);
            String fromExpClause = connector.FormatFilter(catalogName, dboName, tableViewName);

            DataTable dataTable;
            // topRows is cast from uint to int here, and the other four clause arguments are
            // passed as null.
            dataTable =connector.QueryTable(connector.BuildErrorMessage((int)topRows,
                selectExpClause,
                fromExpClause,
                null, null, null, null));

            return dataTable;
        }
        public Int64[] GetLongIds(string[] containers)
        {
            if(!IsClientReady)
                return null;
            IList<Int64> result = new List<Int64>();
            // Each container is split on the separator into catalog, schema and name, so
            // "db$%$dbo$%$orders" becomes three parts; the count query is built from them.
            foreach(var selectGinfo in containers)
                {
                    var arr = selectGinfo.Split(new string[]{"$%$"},StringSplitOptions.None);
                
                   long rowNum = 0;
                   try
                    {
                        // Indexing the split parts happens inside the try, so an entry with fewer
                        // than three parts also ends in the catch.
                        var cout = String.Format("SELECT COUNT(*) FROM {0}",connector.FormatFilter(arr[0],arr[1],arr[2]));
                        rowNum = ValueConverter.ConvertTo<long>(connector.ExecuteScalar(cout));
                    }
                    catch
                    {
                        // Any failure, whether a bad entry, a query error or a conversion error,
                        // is recorded as Int32.MaxValue so that one bad container does not abort
                        // the others.
                        rowNum = Int32.MaxValue;
                    }
                    result.Add(rowNum);
                }
            return result.ToArray();
        }
        
    }
}
