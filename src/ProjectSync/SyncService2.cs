/*
 * Connects to a database named in the app settings and serves per-table reads and writes of items
 * whose XML UserContent is kept in step with table columns named with an "Ext/" prefix. Initialize
 * connects and stores one shared ProjectContext, and every data method points it at its table
 * through SelectTable while holding syncRoot. Once StartSync runs, a 10-second timer reads
 * SYNCPROJECT rows through an OwnerID filter and passes each to the project task service. It then
 * writes OwnerID back as 0 on success or -1 on failure. GetAllUserContents caches each table's
 * column schema, and GetExtendedValues and MergeExtendedValues use it under schemaLock to copy
 * values between columns and XML nodes. Locks are taken in the order timerLock, syncRoot,
 * schemaLock.
 */
using System;
using System.Collections.Generic;
using TorlaLia.SyncNavigator.ServerLib.DynamicService.ReadProjectFrom;
using TorlaLia.CommLibrary.Entity;
using System.Data;
using TorlaLia.DataConnector;
using TorlaLia.SyncNavigator.CommLib.LogService;
using TorlaLia.DataConnector.DBSchema;
using TorlaLia.DataConnector.DBSchema.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using System.Configuration;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using App.Models;
using App.DataAccess;
using LogMessageMapping;
using ns27;
using ns69;
using SyncNavigator.ProjectSync;
using ns73;
using Workers;

namespace ProjectSync
{
    public class SyncService2 : ProgressHub<SyncService2>, IDisposable, ISyncService
    {
        /// <summary>
        /// Initialize hooks this to Timer_Elapsed and Dispose sets it to null; every later use
        /// checks for null first.
        /// </summary>
        private System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Held only by Timer_Elapsed, and taken before syncRoot.
        /// </summary>
        private SyncLock timerLock = new SyncLock();
        /// <summary>
        /// Guards columnCache; wherever both locks are held, this one is taken after syncRoot.
        /// </summary>
        private SyncLock schemaLock = new SyncLock();
        /// <summary>
        /// Column lists keyed by table name and filled once per table by GetAllUserContents; until
        /// a table has an entry, MergeExtendedValues returns its XML unchanged and
        /// GetExtendedValues throws.
        /// </summary>
        private Dictionary<string, DBColumnInfoColl> columnCache = new Dictionary<string, DBColumnInfoColl>();
        /// <summary>
        /// Null until Initialize connects; one instance serves all tables, so its TableName is
        /// whatever the last SelectTable call set.
        /// </summary>
        private ProjectContext context;

        #region ProtectedFunction
        public bool IsEmpty
        {
            get
            {
                // Monitor locks are reentrant, so methods that already hold syncRoot can read
                // IsEmpty without deadlocking.
                lock (this.syncRoot)
                {
                    return this.context == null;
                }
            }
        }
        protected ProjectContext SelectTable(string tableName)
        {
            // The shared context has one TableName, so callers must hold syncRoot across
            // SelectTable and the call that uses it, or another thread can switch the table in
            // between.
            lock (this.syncRoot)
            {
                if (this.context == null)
                {
                    // Returned when Initialize found no connection string or failed; every data
                    // method except GetAllUserContents uses the result directly and then throws
                    // NullReferenceException.
                    return null;
                }
                this.context.Prop_1.TableName = tableName;
                return this.context;
            }
        }
        #endregion

        #region IDisposable 成员

        void IDisposable.Dispose()
        {
            // With the timer set to null, StartSync, StopSync and Initialize skip it from then on.
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
                timer = null;
            }
        }

        #endregion

        #region ISyncService 成员

        public bool StartSync()
        {
            lock (this.syncRoot)
            {
                try
                {
                    if (this.timer != null)
                    {
                        this.timer.Start();
                    }
                    // Also returns true when the timer has already been disposed and nothing was
                    // started.
                    return true;
                }
                catch (Exception ex)
                {
                    // Log offset 22 marks a failed start; SyncIntervalMs goes in only as log data.
                    LogFormatter<LogEntry>.Write(LogEntryFactory.Create(LogType.Error, SystemLogID.S_ItemIDBase + 22, this.SyncIntervalMs, ex.Message));
                    return false;
                }
            }
        }
        public void StopSync()
        {
            lock (this.syncRoot)
            {
                try
                {
                    if (this.timer != null)
                    {
                        this.timer.Stop();
                    }
                }
                catch
                {
                }
            }
        }
        public bool Initialize()
        {
            lock (this.syncRoot)
            {
                // Cleared first, so a skipped or failed initialization leaves IsEmpty true.
                this.context = null;
                try
                {
                    string connStr = ConfigurationManager.AppSettings["READ_PROJECT_FROM_DB"];
                    if (string.IsNullOrEmpty(connStr))
                    {
                        // A missing source counts as success: the service stays empty and the
                        // timer handler is never attached.
                        return true;
                    }
                    IDatabaseConnector dataProvider = DataProviderFactory.CreateConnector(string.Concat(ValueConverter.ConvertTo(ConfigurationManager.AppSettings["READ_PROJECT_FROM_DB_TYPE"], "SQLServer")), null);
                    dataProvider.SetAutoCommit(true);
                    var connectResult = dataProvider.ConnectTo(connStr, null);
                    if (connectResult.Code != TorlaLia.DataConnector.Entity.DBConnectResultCode.SUCC)
                    {
                        // Caught below, so the caller gets a logged error with offset 12 and a
                        // false return, not an exception.
                        throw new Exception("无法从指定的数据库读取数据库同步项目: " + connectResult.ParseMessage());

                    }
                    this.context = new ProjectContext();
                    this.context.Prop_1.DataProvider = dataProvider;
                    if (this.timer != null)
                    {
                        this.timer.AutoReset = true;
                        // 10000 ms, so once StartSync runs, pending projects are checked every ten
                        // seconds.
                        this.timer.Interval = 10000;
                        this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.Timer_Elapsed);
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    LogFormatter<LogEntry>.Write(LogEntryFactory.Create(LogType.Error, SystemLogID.S_ItemIDBase + 12, this.SyncIntervalMs, ex.Message));
                    return false;
                }
            }
        }

        public long SyncIntervalMs
        {
            get
            {
                // A fixed 1000 used only as log data; the actual timer interval is the 10000 set
                // in Initialize.
                return 1000;
            }
        }
        #endregion
        /// <summary>
        /// 定时检测新的项目的线程
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)        
        {
            // Timer ticks run on pool threads and can overlap. timerLock queues them so that one
            // batch runs at a time, and it is always taken before syncRoot.
            lock (this.timerLock)
            {
                lock (this.syncRoot)
                {
                    try
                    {
                        // Null means Initialize never connected, so the tick ends without touching
                        // the database.
                        if (this.SelectTable("SYNCPROJECT") == null)
                        {
                            return;
                        }
                        bool inLog = true;
                        // Reads SYNCPROJECT rows through a filter built from OwnerID and the value
                        // 1; each row handled below gets OwnerID rewritten to 0 or -1.
                        System.Data.DataTable dataTable = this.SelectTable("SYNCPROJECT").Prop_1.method_65(default(int?), null, null, this.SelectTable("SYNCPROJECT").Prop_1.imethod_30("OwnerID", 1L), null, null);
                        if (dataTable != null && dataTable.Rows.Count > 0)
                        {
                            foreach (DataRow dataRow in dataTable.Rows)
                            {
                                try
                                {
                                    // The flag makes ProjectStateService.method_12 run at most
                                    // once per tick, and only when rows were found, just before
                                    // the first row is handled.
                                    if (inLog)
                                    {
                                        inLog = false;
                                        ProgressHub<ProjectStateService>.Instance.method_12();
                                    }
                                    // Copies the row's non-null Ext/ column values into its
                                    // UserContent XML before the item is built; if the SYNCPROJECT
                                    // schema is not cached yet, the XML is used as read.
                                    dataRow["UserContent"] = this.MergeExtendedValues(dataRow, "SYNCPROJECT");
                                    BaseItem baseItem = this.SelectTable("SYNCPROJECT").Prop_1.method_45(dataRow, null);
                                    DBSyncProjectInfo projectInfo = ProgressHub<ProjectInfoMapper>.Instance.method_15(baseItem);
                                    ProgressHub<SyncProjectTask>.Instance.RemoveTask(baseItem.UID, projectInfo);
                                    // Only OwnerID and UpdateTime are written back; the rest of
                                    // the row stays as read.
                                    baseItem.OwnerID = 0;
                                    baseItem.UpdateTime = DateTime.Now;
                                    this.SelectTable("SYNCPROJECT").Prop_1.method_40(baseItem, new string[] { "OwnerID", "UpdateTime" }, null);
                                }
                                catch
                                {
                                    // Any failure above marks the row with OwnerID -1 instead; if
                                    // this write also throws, the outer catch silently ends the
                                    // tick and the remaining rows wait for the next one.
                                    BaseItem baseItem = this.SelectTable("SYNCPROJECT").Prop_1.method_45(dataRow, null);
                                    baseItem.OwnerID = -1;
                                    baseItem.UpdateTime = DateTime.Now;
                                    this.SelectTable("SYNCPROJECT").Prop_1.method_40(baseItem, new string[] { "OwnerID", "UpdateTime" }, null);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        /// <summary>
        /// 取数据库中表达的扩展字段
        /// </summary>
        private Dictionary<string, object> GetExtendedValues(BaseItem baseItem,string tableName)
        {
            lock (this.schemaLock)
            {
                Dictionary<string, object> result = null;                
                System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                xdoc.XmlResolver = null;
                // UserContent must be well-formed XML; null or empty content makes LoadXml throw.
                xdoc.LoadXml(baseItem.UserContent);
                if (this.columnCache.ContainsKey(tableName))
                {
                    result = new Dictionary<string, object>();
                    foreach (DBColumnInfo dbColumnInfo in this.columnCache[tableName])
                    {
                        // Only columns whose names start with "Ext/", in any letter case, map to
                        // XML nodes; all other columns are skipped.
                        if (dbColumnInfo.ColumnName.IndexOf("Ext/", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Drops the four-character prefix, so column "Ext/Server/Name" becomes
                            // XPath "Server/Name", evaluated from the root element.
                            var xPath = dbColumnInfo.ColumnName.Substring(4);
                            var nodeS = xdoc.DocumentElement.SelectNodes(xPath);
                            // Zero matches and multiple matches both throw, so every Ext/ column
                            // must resolve to exactly one node.
                            if (nodeS == null || nodeS.Count != 1)
                            {
                                throw new SyncException("字段名称对应的XML结构中无内容或的对应的内容过多,请检查该字段是否拼写正确:"+dbColumnInfo.ColumnName);
                            }
                            // Keyed by the full column name, prefix included, with the node's
                            // InnerXml as the value, so any child markup is kept.
                            result[dbColumnInfo.ColumnName] = nodeS[0].InnerXml;
                        }
                    }

                }
                else
                {
                    // Reached when GetAllUserContents has not yet loaded this table's schema.
                    throw new Exception();
                }    
                return result;
            }
        }
        /// <summary>
        /// 根据数据库中的值更表XML
        /// </summary>
        private string MergeExtendedValues(System.Data.DataRow dataRow,string tableName)
        {
            lock (this.schemaLock)
            {
                // string.Concat turns DBNull into an empty string, which LoadXml below rejects
                // when the table's schema is cached.
                string result =string.Concat(dataRow["UserContent"]);
                bool mChange = false;      
                if (this.columnCache.ContainsKey(tableName))
                {
                    System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
                    xdoc.XmlResolver = null;
                    xdoc.LoadXml(result);
                    foreach (DBColumnInfo dbColumnInfo in this.columnCache[tableName])
                    {
                        if (dbColumnInfo.ColumnName.IndexOf("Ext/", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            var xPath = dbColumnInfo.ColumnName.Substring(4);
                            var nodeS = xdoc.DocumentElement.SelectNodes(xPath);
                            if (nodeS == null || nodeS.Count != 1)
                            {
                                throw new SyncException("字段名称对应的XML结构中无内容或的对应的内容过多,请检查该字段是否拼写正确");
                            }
                            // A null column leaves its node alone; any non-null value, even one
                            // equal to the current content, counts as a change.
                            if (dataRow[dbColumnInfo.ColumnName] != DBNull.Value)
                            {
                                mChange = true;
                                // The value is trimmed (" abc " becomes "abc") and then parsed as
                                // markup, so "<a/>" becomes a child element and text with a stray
                                // "<" throws XmlException.
                                nodeS[0].InnerXml = string.Concat(dataRow[dbColumnInfo.ColumnName]).Trim();
                            }
                           
                        }
                    }
                    // With no change, the original string is returned as read rather than
                    // reserialized, so its formatting is preserved.
                    if (mChange)
                    {
                        result = xdoc.OuterXml;
                    }
                }
                return result;
            }
        }
        #region ISyncService 成员

        /// <summary>
        /// Returns an empty array when the service is empty; otherwise it caches the table's
        /// columns on the first call and returns every row's UserContent with its Ext/ columns
        /// merged in.
        /// </summary>
        public string[] GetAllUserContents<T, TCollection>(string tableName) where T : ICloneable, IVersionedItem where TCollection : BaseIdeList<T>
        {
            lock (this.syncRoot)
            {
                List<string> ret = new List<string>();
                if (!this.IsEmpty)
                {
                    lock (this.schemaLock)
                    {
                        if (!this.columnCache.ContainsKey(tableName))
                        {
                            try
                            {
                                // Any failure here, including an empty column list, is rethrown as
                                // SyncException and caches nothing, so the next call tries again.
                                DBColumnInfoColl coll = SchemaReader.Create(SelectTable(tableName).Prop_1.DataProvider).GetColumns(null, null, tableName, false, false, false);
                                if (coll == null || coll.Count == 0)
                                {
                                    throw new Exception();
                                }
                                this.columnCache[tableName] = coll;
                            }
                            catch 
                            {
                                throw new SyncException("无法读取数据库表结构");
                            }
                        }

                        // Reads every row of the table with no filter.
                        var dt = this.SelectTable(tableName).Prop_1.method_65(default(int?), null, null, null, null, null);
                        foreach (System.Data.DataRow dataRow in dt.Rows)
                        {
                            ret.Add(this.MergeExtendedValues(dataRow, tableName));
                        }
                        return ret.ToArray();
                    }
                }
                return ret.ToArray();
            }
        }
        public long GetNextUid(string tableName)
        {
            lock (this.syncRoot)
            {

                // The next UID is the table maximum plus one, e.g. a MAX(UID) of 41 gives 42; the
                // table name goes through EscapeName before it is placed in the SQL.
                long ret = ValueConverter.ConvertTo<long>(this.SelectTable(tableName).Prop_1.DataProvider.ExecuteScalar("SELECT MAX(UID) FROM " + this.SelectTable(tableName).Prop_1.DataProvider.EscapeName(tableName)));
                return ret + 1;
            }
        }

        public bool InsertItem<T>(string tableName, BaseItem baseItem)
        {
            lock (this.syncRoot)
            {
                // Inserted items are always written with OwnerID 0, changing the caller's object;
                // GetExtendedValues throws unless GetAllUserContents has already cached this
                // table's schema.
                baseItem.OwnerID = 0;
                return this.SelectTable(tableName).Prop_1.method_33(baseItem, GetExtendedValues(baseItem, tableName));
            }
        }

        public bool UpdateItem<T>(string tableName, BaseItem baseItem)
        {
            lock (this.syncRoot)
            {
                // Same rules as InsertItem: OwnerID is reset to 0 on the caller's item, and the
                // table's schema must already be cached.
                baseItem.OwnerID = 0;
                return this.SelectTable(tableName).Prop_1.method_36(baseItem, GetExtendedValues(baseItem, tableName));
            }
        }

        public bool HasRecords(string tableName)
        {
            lock (this.syncRoot)
            {
                return this.SelectTable(tableName).Prop_1.imethod_9();
            }
        }

        public bool DeleteItem(string tableName, long uid)
        {
            lock (this.syncRoot)
            {
                return this.SelectTable(tableName).Prop_1.imethod_7(uid);
            }
        }

        #endregion

    }
}
