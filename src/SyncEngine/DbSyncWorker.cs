/*
 * Runs one synchronization project, copying each configured table item from a source database to a
 * destination, with optional SQL events before and after and an optional notification.
 * RunWithRetry waits on an optional lock holder, then calls RunOnce up to the allowed number of
 * attempts. RunOnce runs the before events, lets Parallel.Invoke run SyncItem for several items at
 * once, then runs the after events. For each item, PrepareAndSyncTable readies both tables and
 * TransferData copies rows page by page through WriteTable. Item threads share the totals, the
 * item queue and progress under stateLock, and they reuse the source address that the first
 * connection chose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Data;
using System.Data.Common;
using TorlaLia.DataConnector.Entity;
using TorlaLia.DataConnector.DBSchema.Entity;
using TorlaLia.DevFrameworkLib.ExternalNotifier.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity.Conversion;
using TorlaLia.SyncNavigator.CommLib.SyncService.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using TorlaLia.CommLibrary.Entity;

namespace SyncEngine
{
    /// <summary>
    /// One instance serves one project run, and RunWithRetry can reuse it across attempts. Fields
    /// set in the constructor stay fixed. The totals, resolvedSourceConn and sourceConnError change
    /// as items run, and nothing in this class resets the last two between attempts.
    /// </summary>
    public sealed class DbSyncWorker
    {
        /// <summary>
        /// Column name handed to SetSource when a merge-mode source table has no key columns and
        /// Optimize_AllowAutoGenPK is on.
        /// </summary>
        private const string AutoPkFieldName = "_PK_SYNC_V2";
        /// <summary>
        /// Pause in milliseconds between a failed attempt and the next one in RunWithRetry; 10000
        /// ms is ten seconds.
        /// </summary>
        private const int RetryWaitMs = 10000;
        /// <summary>
        /// Guards totalTransedCount, totalFailCount, the item queue, isPartError and the project
        /// progress counter, which item threads in RunOnce share.
        /// </summary>
        private App.Models.SyncLock stateLock = new App.Models.SyncLock();
        /// <summary>
        /// Serializes source address resolution in ConnectSession, so only one item thread at a
        /// time walks the candidate addresses.
        /// </summary>
        private App.Models.SyncLock connLock = new App.Models.SyncLock();
        private System.Threading.CancellationTokenSource cancelSource = null;
        private DBSyncProjectInfo projectInfo = null;
        private DBSyncConfigInfo configInfo = null;
        /// <summary>
        /// Passed to the log factory with every logged message, so log entries can be tied to this
        /// run.
        /// </summary>
        private long sourceId = 0;
        private int maxThread = 0;
        private DBSyncProjectState projectState = null;
        private DBSyncProjectItemStateColl itemStates = null;
        private long totalTransedCount = 0;
        private long totalFailCount = 0;
        /// <summary>
        /// Row filter passed to the source table's Synchronize. It is null unless one of the two
        /// exchange scenarios is set, and a non-null value also makes PrepareAndSyncTable require a
        /// source id column on the source.
        /// </summary>
        private string sourceIdFilter = null;
        private bool sourceMaskAuto = false;
        private bool destMaskAuto = false;
        private string sourceMaskField = null;
        private string destMaskField = null;
        /// <summary>
        /// Written into the source id column of every transferred row when that column is in use;
        /// PrepareAndSyncTable rejects zero in that case.
        /// </summary>
        private uint sourceUniqueValue = 0U;
        private bool writeSyncLog = false;
        /// <summary>
        /// Retry count passed to connect calls and to the SQL event runner. Values above 1 also
        /// change how WriteTable ends a batch, and they keep auto-increment setup running after the
        /// first batch.
        /// </summary>
        private int maxConnRetry = 0;
        private bool combineSendData = false;
        private App.DataAccess.ConnectionOptions sourceConnOptions = null;
        private App.DataAccess.ConnectionOptions destConnOptions = null;
        /// <summary>
        /// Primary source address first, then any alternates, tried in this order by
        /// ConnectSession.
        /// </summary>
        private string[] sourceConnCandidates = null;
        /// <summary>
        /// Milliseconds TransferData sleeps after each written batch; zero or less means no pause.
        /// </summary>
        private int downSpeed = 0;
        /// <summary>
        /// Holds the source address that connected, or the first resolved one when none did. Once
        /// it is set, later items connect to it directly; it is volatile because it is read outside
        /// connLock.
        /// </summary>
        private volatile string resolvedSourceConn = null;
        /// <summary>
        /// Sticky resolution error: once set, every later source connect returns it without trying
        /// any address again.
        /// </summary>
        private volatile SyncConnectResult sourceConnError = null;
        /// <summary>
        /// Copies settings out of the project so the run reads them once, and opens no connection.
        /// itemStates holds the result of subState.PlainClone(), and all item state updates go to
        /// that object.
        /// </summary>
        public DbSyncWorker(System.Threading.CancellationTokenSource cancelToken, int maxThread, int maxConnRetry, long sourceID, DBSyncProjectInfo info, DBSyncProjectState mainState, DBSyncProjectItemStateColl subState, int downSpeed)
        {
            this.cancelSource = cancelToken;
            this.maxThread = maxThread;
            this.sourceId = sourceID;
            this.projectInfo = info;
            this.projectState = mainState;
            this.itemStates = subState.PlainClone() as DBSyncProjectItemStateColl;
            this.downSpeed = downSpeed;
            
            this.configInfo = info.ConfigInfo;
            // A project without config gets a default DBSyncConfigInfo, so later code never has to
            // check configInfo for null.
            if (this.configInfo == null)
            {
                this.configInfo = new DBSyncConfigInfo();
            }
            this.combineSendData = this.configInfo.Buffer_CombineSendData;
            this.writeSyncLog = this.configInfo.Other_WriteSyncLog;
            this.sourceMaskAuto = info.SourceAddress.MaskAutoMode;
            this.destMaskAuto = info.DestAddress.MaskAutoMode;
            this.sourceMaskField = info.SourceAddress.MaskFieldName;
            // An empty mask name falls back to the library default. Scenario_ForRemixedSource
            // below may override both names again.
            if (string.IsNullOrEmpty(this.sourceMaskField))
            {
                this.sourceMaskField = TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress.DEFAULT_RECV_FROM_NAME;
            }
            this.destMaskField = info.DestAddress.MaskFieldName;
            if (string.IsNullOrEmpty(this.destMaskField))
            {
                this.destMaskField = TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress.DEFAULT_RECV_TO_NAME;
            }
            this.sourceUniqueValue = info.SourceUniqueValue;
            // Chooses the source filter. With SourceUniqueValue 7 and EXCHR1 set, the filter is
            // DEFAULT_SOURCE_ID_FIELD_NAME followed by <>7. EXCHR1 is checked first, so it wins
            // when both flags are on; with neither flag the filter stays null.
            if (configInfo.Scenario_ModeEXCHR1)
            {
                this.sourceIdFilter = TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress.DEFAULT_SOURCE_ID_FIELD_NAME + "<>" + this.sourceUniqueValue;
            }
            else if (configInfo.Scenario_ModeEXCHW1)
            {
                this.sourceIdFilter = TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress.DEFAULT_SOURCE_ID_FIELD_NAME + " is null";
            }
            this.sourceConnOptions = new App.DataAccess.ConnectionOptions(projectInfo.SourceAddress.ConnectionTimeout, projectInfo.SourceAddress.CommandTimeout, projectInfo.SourceAddress.DBCharset, projectInfo.SourceAddress.ConnectionComplex);
            this.destConnOptions = new App.DataAccess.ConnectionOptions(projectInfo.DestAddress.ConnectionTimeout, projectInfo.DestAddress.CommandTimeout, projectInfo.DestAddress.DBCharset, projectInfo.DestAddress.ConnectionComplex);
            // Retries apply only with Optimize_IncreaseNetworkStab. A passed value of 0 or below
            // is raised to 1, and without the option maxConnRetry is fixed at 1.
            if (this.configInfo.Optimize_IncreaseNetworkStab)
            {
                this.sourceConnOptions.Boolean_0 = false;
                this.destConnOptions.Boolean_0 = false;
                this.maxConnRetry = maxConnRetry;
                if (this.maxConnRetry < 1)
                {
                    this.maxConnRetry = 1;
                }
            }
            else
            {
                this.maxConnRetry = 1;
            }
            // Builds the candidate list in order. A project with two alternates yields three
            // addresses, with the primary first.
            List<string> lWaitConn = new List<string>();
            lWaitConn.Add(projectInfo.SourceAddress.ConnAddress);
            if (projectInfo.SourceAddress.AlternateInfo != null && !projectInfo.SourceAddress.AlternateInfo.IsAddressEmpty())
            {
                lWaitConn.AddRange(projectInfo.SourceAddress.AlternateInfo.AlternateAddress);
            }
            this.sourceConnCandidates = lWaitConn.ToArray();
            // Runs last so it overrides every mask setting read above: auto mode is turned off on
            // both sides and both field names go back to the defaults.
            if (this.configInfo.Scenario_ForRemixedSource)
            {
                this.sourceMaskAuto = false;
                this.destMaskAuto = false;
                this.sourceMaskField = TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress.DEFAULT_RECV_FROM_NAME;
                this.destMaskField = TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress.DEFAULT_RECV_TO_NAME;
            }
        }
        /// <summary>
        /// Entry point. CombineMode forces a single attempt; otherwise Other_RetryIfFailedCount
        /// extra attempts are allowed. Success stops the attempts early, so an exception can only
        /// follow failed attempts and always ends in a false return.
        /// </summary>
        public bool RunWithRetry(bool CombineMode)
        {
            bool isSucc = false;
            try
            {
                // Without Other_UseXLock the holder gets a null key.
                string syncKey = !this.configInfo.Other_UseXLock ? null : this.configInfo.Other_UseXLockVAL;
                using (ns42.XLockHolder gXLock = new ns42.XLockHolder(syncKey))
                {
                    // The holder is polled once a second until method_0 returns true. Cancellation
                    // is checked between polls, and the wait message is set without being logged.
                    if (!gXLock.method_0())
                    {
                        this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_GLOBAL_WAIT_FOR_XLOCK, null, false, null, false);
                        System.Threading.Thread.Sleep(1000);
                        while (!gXLock.method_0())
                        {
                            this.cancelSource.Token.ThrowIfCancellationRequested();
                            System.Threading.Thread.Sleep(1000);
                        }
                    }
                    // With Other_RetryIfFailed and a count of 2, syncTimes is 3. A negative count
                    // that pushes syncTimes below 1 is raised back to 1.
                    int syncTimes = 1;
                    if (!CombineMode)
                    {
                        if (this.projectInfo.ConfigInfo != null && this.projectInfo.ConfigInfo.Other_RetryIfFailed)
                        {
                            syncTimes = this.projectInfo.ConfigInfo.Other_RetryIfFailedCount + 1;
                        }
                        if (syncTimes < 1)
                        {
                            syncTimes = 1;
                        }
                    }
                    // Stops at the first success. A failure before the last attempt records the
                    // attempt number, waits RetryWaitMs and checks cancellation before and after
                    // the wait. No wait follows the last attempt.
                    for (int u = 0; u < syncTimes; u++)
                    {
                        isSucc = this.RunOnce(CombineMode);
                        if (u + 1 < syncTimes)
                        {
                            if (isSucc)
                            {
                                break;
                            }
                            else
                            {
                                this.cancelSource.Token.ThrowIfCancellationRequested();
                                this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_GLOBAL_WAIT_FOR_RETRY_ARGS, new string[] { (u + 1).ToString() }, true);
                                System.Threading.Thread.Sleep(RetryWaitMs);
                                this.cancelSource.Token.ThrowIfCancellationRequested();
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A user stop arrives as ThreadAbortException or OperationCanceledException. Every
                // other exception counts as a failure.
                bool gIsBreakByUser = ex is System.Threading.ThreadAbortException || ex is System.OperationCanceledException;
                if (gIsBreakByUser)
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_STOP_ABORTED, null, true, 1f, false);
                }
                else
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_STOP_EXCEPTION, null, true, 1f, false);
                }
                
                // Items still waiting or running share one stop time and are marked aborted or
                // errored to match the project message. Finished items keep their state.
                if (this.itemStates.Items.Count > 0)
                {
                    DateTime errorTime = DateTime.Now;
                    foreach (DBSyncProjectItemState subitem in this.itemStates.Items)
                    {
                        if (subitem.State == SyncState.IsWait || subitem.State == SyncState.IsRun)
                        {
                            subitem.State = gIsBreakByUser ? SyncState.IsAbort : SyncState.IsErr;
                            subitem.StopTime = errorTime;
                            if (gIsBreakByUser)
                            {
                                this.SetItemMessage(subitem, DBSyncProjectStateMessageCode.SYNC_STOP_ABORTED, null, true, 1f, false);
                            }
                            else
                            {
                                this.SetItemMessage(subitem, DBSyncProjectStateMessageCode.SYNC_STOP_EXCEPTION, null, true, 1f, false);
                            }
                        }
                    }
                }
            }
            
            // Runs on every path that reaches the return, whether the run succeeded or not.
            if (this.configInfo.Other_RecycleMemory)
            {
                GC.Collect();
            }
            
            return isSucc;
        }
        /// <summary>
        /// Runs one attempt over all items. It returns false when a syncer plug is not found or
        /// when any event or item fails. A project with no items succeeds at once with
        /// SYNC_STOP_SUCC_BUT_CONT, and cancellation and other exceptions propagate to
        /// RunWithRetry.
        /// </summary>
        private bool RunOnce(bool bInCombineMode)
        {
            this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_START, null, false, 0f, false);
            bool __isGetLocked = false;
            try
            {
                // Totals are reset under the lock because item threads from this attempt add into
                // them under the same lock.
                System.Threading.Monitor.Enter(this.stateLock, ref __isGetLocked);
                this.totalTransedCount = 0;
                this.totalFailCount = 0;
            }
            finally { if (__isGetLocked) { System.Threading.Monitor.Exit(this.stateLock); } }
            this.projectState.TotalTransedCount = this.totalTransedCount;
            this.projectState.TotalFailCount = this.totalFailCount;
            this.projectState.StopTime = null;
            this.projectState.StartTime = System.DateTime.Now;
            // Checked after the start state is recorded, so a cancelled run still shows its start
            // time.
            this.cancelSource.Token.ThrowIfCancellationRequested();
            if (this.projectInfo.TransContent != null && this.projectInfo.TransContent.Count > 0)
            {
                // Both syncer names must resolve before any work starts. The second message
                // argument names the plug that was not found, and the first tells source (1) from
                // destination (2).
                if (App.SyncOptions.SyncerRegistry.FindSyncerTypeByName(this.projectInfo.SourceAddress.SyncerName) == null)
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNCER_PLUG_NOT_EXIST, new string[] { "1", this.projectInfo.SourceAddress.SyncerName }, true);
                    return false;
                }
                else if (App.SyncOptions.SyncerRegistry.FindSyncerTypeByName(this.projectInfo.DestAddress.SyncerName) == null)
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNCER_PLUG_NOT_EXIST, new string[] { "2", this.projectInfo.DestAddress.SyncerName }, true);
                    return false;
                }
                
                // Each finished item adds this share to project progress. With 4 items the share
                // is 0.25, so TransedProgress is 0.75 after the third item completes.
                float gMainProgTotalPerUnit = 1.0f / this.projectInfo.TransContent.Count;
                long gMainProgCur = 0;
                bool isPartError = false;
                // Before events run first. If they fail, neither the item phase nor the after
                // events run.
                if (!isPartError && !this.RunBeforeEvents())
                {
                    isPartError = true;
                }
                if (!isPartError)
                {
                    // maxThread becomes MaxDegreeOfParallelism, which the library accepts only as
                    // -1 or a positive number.
                    int maxConn1 = this.maxThread;
                    
                    Queue<DBSyncProjectItem> dispList = new Queue<DBSyncProjectItem>();
                    List<System.Action> __list = new List<System.Action>();
                    // Shared body for every action. It dequeues one item under stateLock and syncs
                    // it outside the lock. Back under the lock it records any failure, copies the
                    // running totals into projectState and advances progress.
                    System.Action runNextItem = delegate()
                    {
                        DBSyncProjectItem curSubTask = null;
                        bool isGet111 = false;
                        try
                        {
                            System.Threading.Monitor.Enter(this.stateLock, ref isGet111);
                            if (dispList.Count > 0) curSubTask = dispList.Dequeue();
                        }
                        finally { if (isGet111) { System.Threading.Monitor.Exit(this.stateLock); } }
                        // The queue holds exactly as many items as there are actions, so each
                        // action normally finds one; the null check covers an empty queue.
                        if (curSubTask == null) return;
                        bool flagSub = this.SyncItem(curSubTask);
                        bool isGet211 = false;
                        try
                        {
                            System.Threading.Monitor.Enter(this.stateLock, ref isGet211);
                            if (!flagSub) isPartError = true;
                            this.projectState.TotalTransedCount = this.totalTransedCount;
                            this.projectState.TotalFailCount = this.totalFailCount;
                            this.projectState.TransedProgress = (++gMainProgCur) * gMainProgTotalPerUnit;
                        }
                        finally { if (isGet211) { System.Threading.Monitor.Exit(this.stateLock); } }
                    };
                    // One queue entry and one action per item, so each item is claimed by exactly
                    // one action whichever action runs first.
                    foreach (DBSyncProjectItem dr in this.projectInfo.TransContent) { dispList.Enqueue(dr); __list.Add(runNextItem); }
                    System.Threading.Tasks.ParallelOptions p = new System.Threading.Tasks.ParallelOptions();
                    p.MaxDegreeOfParallelism = maxConn1; p.CancellationToken = cancelSource.Token;
                    // Blocks until the actions finish. An exception from an action leaves RunOnce
                    // through this call.
                    System.Threading.Tasks.Parallel.Invoke(p, __list.ToArray());
                }
                if (!isPartError && !this.RunAfterEvents())
                {
                    isPartError = true;
                }
                // The notification goes out before the final message is set. Success here means
                // that no before event, item or after event failed.
                this.SendNotification(!isPartError);
                if (isPartError)
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_STOP_FAIL, null, false, 1f, false);
                    return false;
                }
                else
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_STOP_SUCC, null, false, 1f, false);
                    return true;
                }
            }
            else
            {
                this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_STOP_SUCC_BUT_CONT, null, false, 1f);
                return true;
            }
        }
        /// <summary>
        /// For each side that has before-event SQL, connects a fresh session, then runs all
        /// collected statements together through ExecuteEventSql. After a failure it reports the
        /// side, with 1 for source, 2 for destination and 0 for the combined run, and returns
        /// false.
        /// </summary>
        private bool RunBeforeEvents()
        {
            // Sessions join gList before they connect, so a failed connect or an early return
            // still disposes them when this block exits.
            using (App.Models.DisposableSet<App.SyncServices.ISyncSession> gList = new App.Models.DisposableSet<App.SyncServices.ISyncSession>())
            {
                CommDicEx<App.SyncServices.ISyncSession, string> gInvokeSQL = new CommDicEx<App.SyncServices.ISyncSession, string>();
                if (!string.IsNullOrEmpty(this.configInfo.Event_InvokeSqlBeforeExec_Source))
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_PERFORE_EVENT_RUNNING, new string[] { "1" }, false, null, false);
                    App.SyncServices.ISyncSession gSourceDB = App.SyncOptions.SyncerRegistry.CreateSyncerByName(this.projectInfo.SourceAddress.SyncerName);
                    gList.Add(gSourceDB);
                    try
                    {
                        // A non-success code is turned into an exception, so it is reported
                        // through the same catch as a throw from the connect itself.
                        if (this.ConnectSession(gSourceDB, true).Code != SyncConnectResultCode.SUCC)
                        {
                            throw new System.Exception("Can not connect to database");
                        }
                        gInvokeSQL.Add(gSourceDB, this.configInfo.Event_InvokeSqlBeforeExec_Source);
                    }
                    catch (System.Exception ex)
                    {
                        this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_PERFORE_EVENT_ERRR_ARGS, new string[] { "1", this.TrimErrorMessage(ex) }, true);
                        return false;
                    }
                }
                if (!string.IsNullOrEmpty(this.configInfo.Event_InvokeSqlBeforeExec_Dest))
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_PERFORE_EVENT_RUNNING, new string[] { "2" }, false, null, false);
                    App.SyncServices.ISyncSession gDestDB = App.SyncOptions.SyncerRegistry.CreateSyncerByName(this.projectInfo.DestAddress.SyncerName);
                    gList.Add(gDestDB);
                    try
                    {
                        if (this.ConnectSession(gDestDB, false).Code != SyncConnectResultCode.SUCC)
                        {
                            throw new System.Exception("Can not connect to database");
                        }
                        gInvokeSQL.Add(gDestDB, this.configInfo.Event_InvokeSqlBeforeExec_Dest);
                    }
                    catch (System.Exception ex)
                    {
                        this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_PERFORE_EVENT_ERRR_ARGS, new string[] { "2", this.TrimErrorMessage(ex) }, true);
                        return false;
                    }
                }
                // Runs only when at least one side had SQL. The runner receives ExecuteEventSql
                // together with the session-to-SQL map as its state object.
                if (gInvokeSQL.Count > 0)
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_PERFORE_EVENT_RUNNING, new string[] { "0" }, false, null, false);
                    try
                    {
                        new App.DataAccess.ParallelRunner(null, 4, 3000, this.maxConnRetry, this.cancelSource).method_0(this.ExecuteEventSql, gInvokeSQL);
                    }
                    catch (System.Exception ex)
                    {
                        this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_PERFORE_EVENT_ERRR_ARGS, new string[] { "0", this.TrimErrorMessage(ex) }, true);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Returns the exception message capped at 200 characters, or an empty string for a null
        /// exception or an empty message. A 350-character message yields its first 200 characters.
        /// </summary>
        private string TrimErrorMessage(System.Exception error)
        {
            if (error != null)
            {
                string exError = error.Message;
                if (!string.IsNullOrEmpty(exError))
                {
                    if (exError.Length > 200)
                    {
                        return exError.Substring(0, 200);
                    }
                    else
                    {
                        return exError;
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// Mirror of RunBeforeEvents for the after-success SQL. RunOnce calls it only when every
        /// earlier step succeeded.
        /// </summary>
        private bool RunAfterEvents()
        {
            using (App.Models.DisposableSet<App.SyncServices.ISyncSession> gList = new App.Models.DisposableSet<App.SyncServices.ISyncSession>())
            {
                CommDicEx<App.SyncServices.ISyncSession, string> gInvokeSQL = new CommDicEx<App.SyncServices.ISyncSession, string>();
                if (!string.IsNullOrEmpty(this.configInfo.Event_InvokeSqlAfterSucc_Source))
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_AFTER_EVENT_RUNNING, new string[] { "1" }, false, null, false);
                    App.SyncServices.ISyncSession gSourceDB = App.SyncOptions.SyncerRegistry.CreateSyncerByName(this.projectInfo.SourceAddress.SyncerName);
                    gList.Add(gSourceDB);
                    try
                    {
                        if (this.ConnectSession(gSourceDB, true).Code != SyncConnectResultCode.SUCC)
                        {
                            throw new System.Exception("Can not connect to database");
                        }
                        gInvokeSQL.Add(gSourceDB, this.configInfo.Event_InvokeSqlAfterSucc_Source);
                    }
                    catch (System.Exception ex)
                    {
                        this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_AFTER_EVENT_ERRR_ARGS, new string[] { "1", this.TrimErrorMessage(ex) }, true);
                        return false;
                    }
                }
                if (!string.IsNullOrEmpty(this.configInfo.Event_InvokeSqlAfterSucc_Dest))
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_AFTER_EVENT_RUNNING, new string[] { "2" }, false, null, false);
                    App.SyncServices.ISyncSession gDestDB = App.SyncOptions.SyncerRegistry.CreateSyncerByName(this.projectInfo.DestAddress.SyncerName);
                    gList.Add(gDestDB);
                    try
                    {
                        if (this.ConnectSession(gDestDB, false).Code != SyncConnectResultCode.SUCC)
                        {
                            throw new System.Exception("Can not connect to database");
                        }
                        gInvokeSQL.Add(gDestDB, this.configInfo.Event_InvokeSqlAfterSucc_Dest);
                    }
                    catch (System.Exception ex)
                    {
                        this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_AFTER_EVENT_ERRR_ARGS, new string[] { "2", this.TrimErrorMessage(ex) }, true);
                        return false;
                    }
                }
                if (gInvokeSQL.Count > 0)
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_AFTER_EVENT_RUNNING, new string[] { "0" }, false, null, false);
                    try
                    {
                        new App.DataAccess.ParallelRunner(null, 4, 3000, this.maxConnRetry, this.cancelSource).method_0(this.ExecuteEventSql, gInvokeSQL);
                    }
                    catch (System.Exception ex)
                    {
                        this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_INVOKE_AFTER_EVENT_ERRR_ARGS, new string[] { "0", this.TrimErrorMessage(ex) }, true);
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Runs every session's SQL as one unit. It first builds a command per session, inside a
        /// transaction unless Scenario_NoTransForOT is set, then executes all commands, then
        /// commits all. The first error in any phase stops that phase, skips the later ones, rolls
        /// back every prepared transaction and is rethrown.
        /// </summary>
        private void ExecuteEventSql(object state)
        {
            // state is the session-to-SQL map built by RunBeforeEvents or RunAfterEvents.
            CommDicEx<App.SyncServices.ISyncSession, string> gGWithTran_ExecSQL = state as CommDicEx<App.SyncServices.ISyncSession, string>;
            CommDicEx<App.SyncServices.ISyncSession, App.DataAccess.QueryCommand> pairsGWithTran = new CommDicEx<App.SyncServices.ISyncSession, App.DataAccess.QueryCommand>();
            System.Exception execError = null;
            foreach (CommDicItemEx<App.SyncServices.ISyncSession, string> pair in gGWithTran_ExecSQL)
            {
                try
                {
                    App.DataAccess.IDatabaseConnector gConnector = pair.Key.Connector;
                    DbTransaction gtran = null;
                    if (!this.configInfo.Scenario_NoTransForOT)
                    {
                        gtran = gConnector.BeginTransaction();
                    }
                    App.DataAccess.QueryCommand gGTCmd = gConnector.CreateCommand(pair.Value, false);
                    // The transaction is bound to the command here, so the commit and rollback
                    // steps reach it through DbCommand_0.Transaction.
                    if (gtran != null) { gGTCmd.method_7(gtran); }
                    pairsGWithTran.Add(pair.Key, gGTCmd);
                }
                catch (System.Exception ex) { execError = ex; break; }
            }
            // Execution runs only if every command was prepared.
            if (execError == null)
            {
                foreach (CommDicItemEx<App.SyncServices.ISyncSession, App.DataAccess.QueryCommand> tmpItem in pairsGWithTran)
                {
                    try
                    {
                        tmpItem.Key.Connector.ExecuteCommandNonQuery(tmpItem.Value);
                    }
                    catch (System.Exception ex)
                    {
                        execError = ex;
                        break;
                    }
                }
            }
            if (execError == null)
            {
                // 提交
                foreach (CommDicItemEx<App.SyncServices.ISyncSession, App.DataAccess.QueryCommand> tmpItem in pairsGWithTran)
                {
                    try
                    {
                        // Sessions without a transaction (Scenario_NoTransForOT) have nothing to
                        // commit; their statements took effect when they were executed.
                        if (tmpItem.Value.DbCommand_0.Transaction != null)
                        {
                            tmpItem.Value.DbCommand_0.Transaction.Commit();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        execError = ex;
                        break;
                    }
                }
            }
            if (execError != null)
            {
                // 回滚
                foreach (CommDicItemEx<App.SyncServices.ISyncSession, App.DataAccess.QueryCommand> tmpItem in pairsGWithTran)
                {
                    // Rollback errors are swallowed, so the error that gets rethrown is the
                    // original one.
                    try
                    {
                        if (tmpItem.Value.DbCommand_0.Transaction != null)
                        {
                            tmpItem.Value.DbCommand_0.Transaction.Rollback();
                        }
                    }
                    catch { }
                }
                throw execError;
            }
        }
        /// <summary>
        /// Source sessions go through an address choice cached for all items. Destination sessions
        /// always connect straight to the project's destination address.
        /// </summary>
        private TorlaLia.SyncNavigator.SyncLib.Entity.SyncConnectResult ConnectSession(App.SyncServices.ISyncSession session, bool isSource)
        {
            if (isSource)
            {
                // The whole first resolution happens under connLock. Concurrent items wait here
                // and then see either the stored error or the resolved address.
                lock (this.connLock)
                {
                    if (this.sourceConnError != null)
                    {
                        return this.sourceConnError;
                    }
                    else
                    {
                        if (this.resolvedSourceConn == null)
                        {
                            TorlaLia.SyncNavigator.SyncLib.Entity.SyncConnectResult gRetFinalError = null;
                            string strFinalWaitConn = null;
                            // Tries candidates in order until one connects. If the primary fails
                            // and the first alternate connects, resolvedSourceConn becomes that
                            // alternate and later items skip the primary.
                            foreach (string curWaitConn in this.sourceConnCandidates)
                            {
                                string finalConnAddress = null;
                                try
                                {
                                    // A throw while resolving, or an empty resolved address, is
                                    // stored as sourceConnError. Every later source connect then
                                    // fails the same way without trying again.
                                    finalConnAddress = session.ResolveAddress(this.projectInfo.SourceAddress, this.sourceConnOptions, curWaitConn);
                                }
                                catch
                                {
                                    this.sourceConnError = new TorlaLia.SyncNavigator.SyncLib.Entity.SyncConnectResult(SyncConnectResultCode.SYNCC_CONN_STRING_MATCH_FAIL,
                                        new string[] { App.Models.ConnectResultFormatter.ToStringWithRes(new TorlaLia.DataConnector.Entity.DBConnectResult(TorlaLia.DataConnector.Entity.DBConnectResultCode.CONNECTOR_NOT_FOUND, new string[] { "" }), null, null, null) }
                                        );
                                    return this.sourceConnError;
                                }
                                
                                if (string.IsNullOrEmpty(finalConnAddress))
                                {
                                    this.sourceConnError = new TorlaLia.SyncNavigator.SyncLib.Entity.SyncConnectResult(SyncConnectResultCode.SYNCC_CONN_STRING_MATCH_FAIL,
                                        new string[] { App.Models.ConnectResultFormatter.ToStringWithRes(new TorlaLia.DataConnector.Entity.DBConnectResult(TorlaLia.DataConnector.Entity.DBConnectResultCode.CONNECTOR_NOT_SUPPORT), null, null, null) }
                                        );
                                    return this.sourceConnError;
                                }
                                TorlaLia.SyncNavigator.SyncLib.Entity.SyncConnectResult curRet = session.ConnectToString(finalConnAddress, this.sourceConnOptions, this.maxConnRetry);
                                
                                // Remembers the first candidate's result and address. If every
                                // candidate fails, this call returns the first failure and later
                                // items retry the first address.
                                if (gRetFinalError == null) gRetFinalError = curRet;
                                if (strFinalWaitConn == null) strFinalWaitConn = finalConnAddress;
                                if (curRet.Code != SyncConnectResultCode.SUCC)
                                {
                                    // Cancellation is checked only after a failed candidate,
                                    // before the next one is tried.
                                    this.cancelSource.Token.ThrowIfCancellationRequested();
                                    continue;
                                }
                                else
                                {
                                    this.resolvedSourceConn = finalConnAddress;
                                    return curRet;
                                }
                            }
                            this.resolvedSourceConn = strFinalWaitConn;
                            return gRetFinalError;
                        }
                    }
                }
                // Reached once an address is resolved. The connect happens outside connLock, so
                // items can open source sessions in parallel.
                return session.ConnectToString(this.resolvedSourceConn, this.sourceConnOptions, this.maxConnRetry);
            }
            else
            {
                return session.ConnectToAddress(this.projectInfo.DestAddress, this.destConnOptions, this.maxConnRetry);
            }
        }
        /// <summary>
        /// Syncs one project item with its own pair of sessions, which are disposed on exit. It
        /// returns false on a connection or preparation failure. Cancellation and thread aborts are
        /// rethrown, and any other exception from the table work marks the item as errored. The
        /// item's row counts are added to the project totals under stateLock.
        /// </summary>
        private bool SyncItem(DBSyncProjectItem item)
        {
            this.cancelSource.Token.ThrowIfCancellationRequested();
            
            // The item's state is found in itemStates by item.Int64_0 and reset before the run.
            DBSyncProjectItemState itemState = this.itemStates.FindByOwnerID(item.Int64_0);
            itemState.ClearStatInfo();
            itemState.State = SyncState.IsRun;
            itemState.StopTime = null;
            itemState.StartTime = System.DateTime.Now;
            
            App.SyncServices.ISyncSession sourceSession = App.SyncOptions.SyncerRegistry.CreateSyncerByName(this.projectInfo.SourceAddress.SyncerName);
            App.SyncServices.ISyncSession destSession = App.SyncOptions.SyncerRegistry.CreateSyncerByName(this.projectInfo.DestAddress.SyncerName);
            
            using (sourceSession)
            using (destSession)
            {
                this.cancelSource.Token.ThrowIfCancellationRequested();
                
                string gGWalkSourceDB = this.projectInfo.SourceAddress.DbCatalog;
                string gGWalkSourceSchema = item.SourceSchema;
                string gGWalkSourceTableName = item.SourceObjectName;
                string gGWalkDestDB = this.projectInfo.DestAddress.DbCatalog;
                string gGWalkDestSchema = this.projectInfo.DestAddress.DBSchema;
                string gGWalkDestTableName = item.ToRealObjectName();
                
                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_INIT_CONNECTING, null, false, null, false);
                // Each failure path below sets IsErr, a stop time, full progress, and a message
                // naming the side (1 source, 2 destination), the address and the table.
                TorlaLia.SyncNavigator.SyncLib.Entity.SyncConnectResult gSourceConn = this.ConnectSession(sourceSession, true);
                if (gSourceConn.Code != SyncConnectResultCode.SUCC)
                {
                    itemState.State = SyncState.IsErr;
                    itemState.StopTime = System.DateTime.Now;
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_CONNECT_FAIL_ARGS, new string[] { "1", this.projectInfo.SourceAddress.ConnAddress, gGWalkSourceTableName, App.Models.ConnectResultFormatter.ToStringWithRes(gSourceConn, null, null, null) }, true, 1f);
                    return false;
                }
                object gSourceError = null;
                // A connect can report success while the session still cannot be used.
                // TryGetSession is a second check, and its error object is shown as text.
                if (!sourceSession.TryGetSession(out gSourceError))
                {
                    itemState.State = SyncState.IsErr;
                    itemState.StopTime = System.DateTime.Now;
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_CHECK_CONN_FAIL_ARGS, new string[] { "1", this.projectInfo.SourceAddress.ConnAddress, gGWalkSourceTableName, gSourceError + "" }, true, 1f);
                    return false;
                }
                
                this.cancelSource.Token.ThrowIfCancellationRequested();
                TorlaLia.SyncNavigator.SyncLib.Entity.SyncConnectResult gDestConn = this.ConnectSession(destSession, false);
                if (gDestConn.Code != SyncConnectResultCode.SUCC)
                {
                    itemState.State = SyncState.IsErr;
                    itemState.StopTime = System.DateTime.Now;
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_CONNECT_FAIL_ARGS, new string[] { "2", this.projectInfo.DestAddress.ConnAddress, gGWalkDestTableName, App.Models.ConnectResultFormatter.ToStringWithRes(gDestConn, null, null, null) }, true, 1f);
                    return false;
                }
                object gDestError = null;
                if (!destSession.TryGetSession(out gDestError))
                {
                    itemState.State = SyncState.IsErr;
                    itemState.StopTime = System.DateTime.Now;
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_CHECK_CONN_FAIL_ARGS, new string[] { "2", this.projectInfo.DestAddress.ConnAddress, gGWalkDestTableName, gDestError + "" }, true, 1f);
                    return false;
                }
                
                this.cancelSource.Token.ThrowIfCancellationRequested();
                // Links the two sync tables both ways. Only the source side receives the item's
                // TransConds and sourceIdFilter, and both sides are paused when Scenario_ForBulkDB
                // is set.
                App.SyncServices.ISyncTable gEta1 = sourceSession.CreateSyncState(this.cancelSource);
                App.SyncServices.ISyncTable gEta2 = destSession.CreateSyncState(this.cancelSource);
                gEta1.Synchronize(gEta2, SyncDirection.Source, this.configInfo.Scenario_ForBulkDB, gGWalkSourceDB, gGWalkSourceSchema, gGWalkSourceTableName, item.TransContent == null ? null : item.TransContent.TransConds, this.sourceIdFilter, this.maxConnRetry);
                gEta2.Synchronize(gEta1, SyncDirection.Dest, this.configInfo.Scenario_ForBulkDB, gGWalkDestDB, gGWalkDestSchema, gGWalkDestTableName, null, null, this.maxConnRetry);
                gEta1.IsPaused = this.configInfo.Scenario_ForBulkDB;
                gEta2.IsPaused = this.configInfo.Scenario_ForBulkDB;
                
                bool isSQLException = false;
                bool bFinalSucc = false;
                long gTransRows = 0;
                long gCleanRows = 0;
                long gFailRows = 0;
                try
                {
                    bFinalSucc = this.PrepareAndSyncTable(item, itemState, gEta1, gEta2, destSession, out gTransRows, out gCleanRows, out gFailRows);
                }
                catch (System.OperationCanceledException ex)
                {
                    throw ex;
                }
                catch (System.Threading.ThreadAbortException ex)
                {
                    throw ex;
                }
                catch
                {
                    isSQLException = true;
                }
                
                // The stop time is recorded before itemState.ComputePersistTime() is called for
                // the end message.
                itemState.StopTime = System.DateTime.Now;
                if (isSQLException)
                {
                    itemState.State = SyncState.IsErr;
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_END_ERR_ARGS, new string[] { gEta1.Label, gTransRows.ToString(), gCleanRows.ToString(), gFailRows.ToString(), itemState.ComputePersistTime().ToString() }, true, 1f);
                }
                else
                {
                    itemState.State = bFinalSucc ? SyncState.IsSucc : SyncState.IsErr;
                    if (bFinalSucc)
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_END_WITH_MATCHED_ARGS, new string[] { gEta1.Label, gTransRows.ToString(), gCleanRows.ToString(), gFailRows.ToString(), itemState.EValueCount.ToString(), itemState.ComputePersistTime().ToString() }, false, 1f);
                    }
                    else
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_END_ERR_ARGS, new string[] { gEta1.Label, gTransRows.ToString(), gCleanRows.ToString(), gFailRows.ToString(), itemState.EValueCount.ToString(), itemState.ComputePersistTime().ToString() }, true, 1f);
                    }
                }
                
                // Counts are added for failed items too, because the out values keep whatever the
                // transfer reached before it stopped.
                bool __isGetLocked = false;
                try
                {
                    System.Threading.Monitor.Enter(this.stateLock, ref __isGetLocked);
                    App.Models.LongCounter.smethod_0(ref this.totalTransedCount, gTransRows);
                    App.Models.LongCounter.smethod_0(ref this.totalFailCount, gFailRows);
                }
                finally { if (__isGetLocked) { System.Threading.Monitor.Exit(this.stateLock); } }
                
                return bFinalSucc;
            }
        }
        /// <summary>
        /// Readies both tables for one item and, unless they already match, hands off to
        /// TransferData. The steps run in a fixed order: timing setup, start, source flag and
        /// index, key columns, column mapping, destination creation, flag and index, source id
        /// columns, structure rewrite, key checks, range setup and cleanup. Each failing step
        /// reports a message on itemState and returns false, and the out counts stay 0 until
        /// TransferData runs.
        /// </summary>
        private bool PrepareAndSyncTable(DBSyncProjectItem item, DBSyncProjectItemState itemState, App.SyncServices.ISyncTable sourceTable, App.SyncServices.ISyncTable destTable, App.SyncServices.ISyncSession destSession, out long transRows, out long cleanRows, out long failRows)
        {
            failRows = 0;
            cleanRows = 0;
            transRows = 0;
            
            try
            {
                // With Other_mysql_Use_TimeZone off, both tables get a zero Timeout. With it on,
                // the destination is set to the source's value whenever its own GetElapsed result
                // differs.
                if (!this.configInfo.Other_mysql_Use_TimeZone)
                {
                    sourceTable.Timeout = TimeSpan.Zero;
                }
                else
                {
                    sourceTable.Timeout = sourceTable.GetElapsed();
                }
            }
            catch (App.DataAccess.DbSyncException)
            {
                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TIMEOUT_ARGS, new string[] { "1" }, true);
                return false;
            }
            catch
            {
                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_GET_EXCEPTION_ARGS1, new string[] { "1", sourceTable.Label }, true, 1f);
                return false;
            }
            try
            {
                if (!this.configInfo.Other_mysql_Use_TimeZone)
                {
                    destTable.Timeout = TimeSpan.Zero;
                }
                else
                {
                    destTable.Timeout = destTable.GetElapsed();
                    if (sourceTable.Timeout != destTable.Timeout)
                    {
                        destTable.SetElapsed(sourceTable.Timeout);
                    }
                }
            }
            catch (App.DataAccess.DbSyncException)
            {
                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TIMEOUT_ARGS, new string[] { "2" }, true);
                return false;
            }
            catch
            {
                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_GET_EXCEPTION_ARGS1, new string[] { "2", destTable.Label }, true, 1f);
                return false;
            }
            sourceTable.Start();
            destTable.Start();

            // Per-connector filters sort later exceptions through IsConnectionLost, IsDuplicate,
            // IsTimeout and IsFatal into distinct messages.
            App.SchemaSync.IExceptionFilter gSource_DB_RF = ns27.SchemaReader.smethod_1(sourceTable.Connector);
            App.SchemaSync.IExceptionFilter gTarget_DB_RF = ns27.SchemaReader.smethod_1(destTable.Connector);
            
            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_START_IN_PROC_ARGS, new string[] { sourceTable.Label }, false, 0f, false);
            try
            {
                // Failures from the source SetFlags are ignored. An unusable source then shows up
                // below as an empty Columns collection, reported as side 1.
                sourceTable.SetFlags(this.projectInfo.SourceAddress.ConnAddress, this.configInfo.Component_UseAutoIncrement, this.configInfo.Optimize_CacheDBStruct);
            }
            catch
            {
            }
            if (sourceTable.Columns != null && sourceTable.Columns.Count > 0)
            {
                bool destTableCreated = false;
                bool destTableMatched = false;
                // In auto mask mode a true result from IsBusy alone counts as a match. Otherwise,
                // or when IsBusy returns false, TryReadFlag on sourceMaskField is consulted.
                if (this.sourceMaskAuto)
                {
                    destTableMatched = sourceTable.IsBusy();
                }
                if (!destTableMatched)
                {
                    bool bSourceObjNotExists = false;
                    if (!(destTableMatched = sourceTable.TryReadFlag(this.sourceMaskField, true, out bSourceObjNotExists)))
                    {
                        // A missing object behind the flag name is fatal. A flag that is merely
                        // absent leads to creating it below.
                        if (bSourceObjNotExists)
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_FOR_MASK_OBJ_NOEXISTS_ARGS, new string[] { "1", sourceTable.Label, this.sourceMaskField }, true);
                            return false;
                        }
                    }
                }
                if (!destTableMatched)
                {
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TABLE_IN_PROC_ARGS, new string[] { "1", sourceTable.Label }, false);
                    try
                    {
                        // Views and tables whose IsEnabled is false cannot get the flag. The
                        // exception thrown for them is reported through the catch like any other
                        // failure.
                        if (!sourceTable.IsEnabled || item.SourceObjectType == "VIEW")
                        {
                            throw new System.InvalidOperationException();
                        }
                        sourceTable.SetTableFlag(this.sourceMaskField, true);
                        destTableCreated = true;
                    }
                    catch (System.Exception ex)
                    {
                        // When the filter's IsConnectionLost accepts the exception, the item is
                        // reported with SOURCE_COLUMN_NAME_DUP_ERR_ARGS; any other failure gets
                        // SOURCE_TABLE_IN_PROC_FAIL_ARGS.
                        if (gSource_DB_RF.IsConnectionLost(ex))
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_COLUMN_NAME_DUP_ERR_ARGS, new string[] { "1", sourceTable.Label, this.sourceMaskField }, true);
                            return false;
                        }
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TABLE_IN_PROC_FAIL_ARGS, new string[] { "1", sourceTable.Label, this.sourceMaskField }, true);
                        return false;
                    }
                }
                this.cancelSource.Token.ThrowIfCancellationRequested();
                if (sourceTable.IsEnabled && item.SourceObjectType != "VIEW")
                {
                    // The source index step runs only on enabled, non-view tables, and only when
                    // the flag was just created or Optimize_AllowOptimizeSource is on.
                    if (destTableCreated || this.configInfo.Optimize_AllowOptimizeSource)
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_INDEXKEY_OPTIMIZE_START_ARGS, new string[] { "1", sourceTable.Label }, false, null, false);
                        try
                        {
                            sourceTable.SetOption(sourceTable.SourceName, true);
                        }
                        catch (System.Exception ex)
                        {
                            if (gSource_DB_RF.IsDuplicate(ex))
                            {
                                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_KEY_NAME_DUP_ERR_ARGS, new string[] { "1", sourceTable.Label, sourceTable.SourceName }, true);
                                return false;
                            }
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_INDEXKEY_OPTIMIZE_FAIL_ARGS, new string[] { "1", sourceTable.Label }, true);
                            return false;
                        }
                    }
                }
                this.cancelSource.Token.ThrowIfCancellationRequested();
                string[] gPanColNames = sourceTable.GetKeys();
                // Merge mode needs key columns. A merge table without keys gets the
                // AutoPkFieldName column when Optimize_AllowAutoGenPK is on, and its keys are read
                // again. If there are still none, the item fails.
                bool gbAutoGene4ThisEta = (sourceTable.SourceMode == App.Modes.SyncMode.Merge);
                if (gbAutoGene4ThisEta)
                {
                    if ((gPanColNames == null || gPanColNames.Length == 0) && this.configInfo.Optimize_AllowAutoGenPK)
                    {
                        try
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_AUTOGEN_PK_ING_ARGS, new string[] { "1", sourceTable.Label }, false);
                            sourceTable.SetSource(AutoPkFieldName);
                            gPanColNames = sourceTable.GetKeys();
                        }
                        catch
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.AUTOGEN_PK_FAIL_ARGS, new string[] { "1", sourceTable.Label }, true);
                            return false;
                        }
                    }
                    if (gPanColNames == null || gPanColNames.Length == 0)
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_OPERATION_EMPTY_PK_TABLE_ARGS, new string[] { sourceTable.Label }, true);
                        return false;
                    }
                }
                this.cancelSource.Token.ThrowIfCancellationRequested();
                CommDicString gColumnComparator = null;
                // Destination flag name: the source's SourceName in auto mode, otherwise
                // destMaskField. When both sides are in auto mode and the source name equals
                // DEFAULT_RECV_FROM_NAME, DEFAULT_RECV_TO_NAME is used instead.
                string gTableInsertToName = this.destMaskAuto ? sourceTable.SourceName : this.destMaskField;
                if (this.destMaskAuto && this.sourceMaskAuto && sourceTable.SourceName == TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress.DEFAULT_RECV_FROM_NAME)
                {
                    gTableInsertToName = TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress.DEFAULT_RECV_TO_NAME;
                }
                // Builds the column list used to shape the destination. It also yields
                // gColumnComparator, which TransferData uses as the rename map for each batch it
                // reads.
                DBColumnInfoColl dbColumnOriColl = ProjectSyncHelpers.smethod_2(item, sourceTable.Columns, gPanColNames, sourceTable.SourceName, gTableInsertToName, gbAutoGene4ThisEta, out gColumnComparator);
                
                try
                {
                    // A destination that cannot take its flags is reported as a connect failure on
                    // side 2.
                    destTable.SetFlags(this.projectInfo.DestAddress.ConnAddress, this.configInfo.Component_UseAutoIncrement, this.configInfo.Optimize_CacheDBStruct);
                }
                catch
                {
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.TARGET_CONNECT_FAIL_ARGS, new string[] { "2", destTable.Label }, true);
                    return false;
                }
                this.cancelSource.Token.ThrowIfCancellationRequested();
                DBColumnInfoColl dbColumnOri_Dest_Coll = null;
                bool modifyAssist = false;
                // smethod_0 decides whether the structure needs adjusting, and only then are the
                // source columns mapped to the destination's version and key. A SchemaException
                // names the offending values in the message. Any other failure, or an empty
                // result, ends the item.
                if ((modifyAssist = ProjectSyncHelpers.smethod_0(this.configInfo, dbColumnOriColl, destTable.Columns)))
                {
                    try
                    {
                        dbColumnOri_Dest_Coll = sourceTable.MapColumns(dbColumnOriColl, sourceTable.TargetVersion, sourceTable.TargetKey, destTable.SourceVersion, destTable.SourceKey);
                    }
                    catch (ns53.SchemaException exTypeConverter)
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_COLUMN_TYPE_ERR_ARGS, new string[] { sourceTable.Label, exTypeConverter.String_0, exTypeConverter.String_1 }, true);
                        return false;
                    }
                    catch (System.NotSupportedException)
                    {
                        dbColumnOri_Dest_Coll = null;
                    }
                    catch
                    {
                        dbColumnOri_Dest_Coll = null;
                    }
                    if (dbColumnOri_Dest_Coll == null || dbColumnOri_Dest_Coll.Count == 0)
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_CHANGE_COLUMN_INFO_EMPTY_ARGS, new string[] { sourceTable.Label, sourceTable.TargetKey + "", destTable.SourceKey + "" }, true);
                        return false;
                    }
                }
                this.cancelSource.Token.ThrowIfCancellationRequested();
                // A destination without columns is created from the mapped list when
                // Content_AllowCreateNewTable allows it. Its Columns are then replaced by that
                // list and modifyAssist is cleared, since the new table already has the mapped
                // shape.
                if (destTable.Columns.Count == 0 && this.configInfo.Content_AllowCreateNewTable)
                {
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.CONSTRUCT_TARGET_TABLE_ING, new string[] { destTable.Label }, false);
                    try
                    {
                        destTable.LoadColumns(dbColumnOri_Dest_Coll, sourceTable.SourceName, (item.TransContent != null && item.TransContent.IsMultiSource), gTableInsertToName, false);
                    }
                    catch
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.CONSTRUCT_TARGET_TABLE_FAIL_ARGS, new string[] { destTable.Label }, true);
                        return false;
                    }
                    destTable.Columns.Clear();
                    destTable.Columns.AddRange(dbColumnOri_Dest_Coll);
                    modifyAssist = false;
                }
                this.cancelSource.Token.ThrowIfCancellationRequested();
                // If the destination still has no columns here, because it was not created or
                // creation was not allowed, the item fails with SOURCE_TABLE_INFO_EMPTY_ARGS.
                if (destTable.Columns != null && destTable.Columns.Count > 0)
                {
                    bool assistCreated = false;
                    bool comparetor2 = false;
                    bool comparetorCreated = false;
                    // Same flag check as on the source side, now run on gTableInsertToName with
                    // false as the side argument.
                    if (!(comparetor2 = destTable.TryReadFlag(gTableInsertToName, false, out comparetorCreated)))
                    {
                        if (comparetorCreated)
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_FOR_MASK_OBJ_NOEXISTS_ARGS, new string[] { "2", destTable.Label, gTableInsertToName }, true);
                            return false;
                        }
                    }
                    if (!comparetor2)
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TABLE_IN_PROC_ARGS, new string[] { "2", destTable.Label }, false);
                        try
                        {
                            destTable.SetTableFlag(gTableInsertToName, false);
                            assistCreated = true;
                        }
                        catch (System.Exception ex)
                        {
                            if (gTarget_DB_RF.IsConnectionLost(ex))
                            {
                                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_COLUMN_NAME_DUP_ERR_ARGS, new string[] { "2", destTable.Label, gTableInsertToName }, true);
                                return false;
                            }
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TABLE_IN_PROC_FAIL_ARGS, new string[] { "2", destTable.Label, gTableInsertToName }, true);
                            return false;
                        }
                    }
                    this.cancelSource.Token.ThrowIfCancellationRequested();
                    // The destination index step runs when the flag was just created or
                    // Optimize_AllowOptimizeDest is on.
                    if (assistCreated || this.configInfo.Optimize_AllowOptimizeDest)
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_INDEXKEY_OPTIMIZE_START_ARGS, new string[] { "2", destTable.Label }, false, null, false);
                        try
                        {
                            destTable.SetOption(destTable.SourceName, false);
                        }
                        catch (System.Exception ex)
                        {
                            if (gTarget_DB_RF.IsDuplicate(ex))
                            {
                                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_KEY_NAME_DUP_ERR_ARGS, new string[] { "2", destTable.Label, destTable.SourceName }, true);
                                return false;
                            }
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_INDEXKEY_OPTIMIZE_FAIL_ARGS, new string[] { "2", destTable.Label }, true);
                            return false;
                        }
                    }
                    this.cancelSource.Token.ThrowIfCancellationRequested();
                    // Source id columns are needed with a sourceIdFilter or a multi-source item.
                    // sourceUniqueValue is unsigned, so only 0 fails the check below.
                    if (this.sourceIdFilter != null || (item.TransContent != null && item.TransContent.IsMultiSource))
                    {
                        // UniqueValue 检测
                        if (this.sourceUniqueValue <= 0)
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_FOR_MASK_ID_NULL_ARGS, new string[] { destTable.Label }, true);
                            return false;
                        }
                        
                        // The source side needs the column only when sourceIdFilter is set. The
                        // destination always needs it, because TransferData writes the id into
                        // each row.
                        bool needCompare1 = (this.sourceIdFilter != null);
                        bool needCompare2 = true;
                        if (needCompare1)
                        {
                            if (!this.EnsureSourceIdColumn(false, sourceTable, "1", itemState, gSource_DB_RF))
                            {
                                return false;
                            }
                        }
                        if (needCompare2)
                        {
                            if (!this.EnsureSourceIdColumn(true, destTable, "2", itemState, gTarget_DB_RF))
                            {
                                return false;
                            }
                        }
                    }
                    this.cancelSource.Token.ThrowIfCancellationRequested();
                    // Rewrites the destination structure only when smethod_0 asked for it and
                    // Content_AllowRewriterDestStruct is on. A null mapped list is reported as a
                    // failed rewrite.
                    if (modifyAssist && this.configInfo.Content_AllowRewriterDestStruct)
                    {
                        // 重构新表结构
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_MODIFY_COLUMN_INFO_ARGS, new string[] { destTable.Label }, false, null, false);
                        try
                        {
                            if (dbColumnOri_Dest_Coll == null)
                            {
                                throw new System.InvalidOperationException();
                            }
                            destTable.LoadColumnsNamed(dbColumnOri_Dest_Coll, sourceTable.SourceName, destTable.SourceName);
                        }
                        catch (System.Exception exy)
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_MODIFY_COLUMN_INFO_FAIL_ARGS, new string[] { destTable.Label, this.TrimErrorMessage(exy) }, true);
                            return false;
                        }
                    }
                    this.cancelSource.Token.ThrowIfCancellationRequested();
                    List<string> gPanColConvertedNames = null;
                    List<string> gAllColNames = null;
                    string gPanColOriginNames = null;
                    string gPanColConvertedNameStr = null;
                    List<string> gParaValues = null;
                    // smethod_1 fills in the select text, the key condition text and the parameter
                    // values that TransferData uses, plus two name lists. Any entry in either list
                    // ends the item with SYNC_OPERATION_PKSOURCE_COND_MISSING_ARGS for side 1 or
                    // 2, with the names joined by commas.
                    ProjectSyncHelpers.smethod_1(sourceTable, destTable, sourceTable.Columns, destTable.Columns,
                                        item.TransContent, gPanColNames, sourceTable.SourceName, destTable.Filter, gColumnComparator, gbAutoGene4ThisEta,
                                        out gPanColConvertedNames, out gAllColNames, out gPanColOriginNames, out gPanColConvertedNameStr, out gParaValues);
                    if (string.IsNullOrEmpty(gPanColConvertedNameStr))
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_OPERATION_NOPKDEST_COND_TABLE_ARGS, new string[] { destTable.Label }, true);
                        return false;
                    }
                    if (gPanColConvertedNames != null && gPanColConvertedNames.Count > 0)
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_OPERATION_PKSOURCE_COND_MISSING_ARGS, new string[] { sourceTable.Label, "1", App.Models.StringHelper.smethod_16(gPanColConvertedNames, ",", null, null, true) }, true);
                        return false;
                    }
                    if (gAllColNames != null && gAllColNames.Count > 0)
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_OPERATION_PKSOURCE_COND_MISSING_ARGS, new string[] { destTable.Label, "2", App.Models.StringHelper.smethod_16(gAllColNames, ",", null, null, true) }, true);
                        return false;
                    }
                    // A non-empty Key leads to Cancel on the source before its range is committed.
                    // A failure there is reported as a reader open failure.
                    if (!string.IsNullOrEmpty(sourceTable.Key))
                    {
                        try
                        {
                            sourceTable.Cancel();
                        }
                        catch
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_DATAREADER_OPEN_FAIL_ARGS, new string[] { sourceTable.Label }, true);
                            return false;
                        }
                    }
                    try
                    {
                        // The source range is committed without bounds. The destination below is
                        // committed with the source's Options.Int64_1 and Int64_0.
                        sourceTable.CommitRange(null, null);
                    }
                    catch
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_DATAsampled_ERR_ARGS, new string[] { "1", sourceTable.Label }, true);
                        return false;
                    }
                    this.cancelSource.Token.ThrowIfCancellationRequested();
                    // OldArchMode skips this step. Otherwise CountRows runs against the
                    // destination with the source's range values, the multi-source flag and
                    // deleteCondInDst, which is the negation of Content_Deny_DeleteRedundance. Its
                    // result becomes CleanCount.
                    bool deleteRedundance = true;
                    if (item.TransContent != null && item.TransContent.IsOldArchMode)
                    {
                        deleteRedundance = false;
                    }
                    if (deleteRedundance)
                    {
                        bool deleteCondInDst = !this.configInfo.Content_Deny_DeleteRedundance;
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.TARGET_CLEAN_IN_PROC_ARGS, new string[] { destTable.Label }, false, null, false);
                        try
                        {
                            long cleanCount = destTable.CountRows(sourceTable.Options.Int64_1, sourceTable.Options.Int64_0, (item.TransContent != null && item.TransContent.IsMultiSource), deleteCondInDst);
                            itemState.CleanCount = cleanCount;
                        }
                        catch
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_MISMATCH_RANGE_ARGS, new string[] { destTable.Label, sourceTable.Options.Int64_1 + "", sourceTable.Options.Int64_0 + "" }, true);
                            return false;
                        }
                    }
                    this.cancelSource.Token.ThrowIfCancellationRequested();
                    try
                    {
                        destTable.CommitRange(sourceTable.Options.Int64_1, sourceTable.Options.Int64_0);
                    }
                    catch
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_DATAsampled_ERR_ARGS, new string[] { "2", destTable.Label }, true);
                        return false;
                    }
                    this.cancelSource.Token.ThrowIfCancellationRequested();
                    // Options.Int64_2 is what the item state shows as each side's total.
                    // IsAlreadyInSync uses the same values to decide whether to skip the transfer.
                    itemState.SourceTotalCount = sourceTable.Options.Int64_2;
                    itemState.DestTotalCount = destTable.Options.Int64_2;
                    if (this.IsAlreadyInSync(sourceTable, destTable))
                    {
                        return true;
                    }
                    try
                    {
                        // A failure here is reported as a destination connect failure, with #2
                        // appended to the label to tell it apart from the earlier SetFlags
                        // failure.
                        destTable.SetNamedOption(this.projectInfo.DestAddress.ConnAddress, this.configInfo.Optimize_CacheDBStruct, gPanColConvertedNameStr);
                    }
                    catch
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.TARGET_CONNECT_FAIL_ARGS, new string[] { "2", destTable.Label + "#2" }, true);
                        return false;
                    }
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.TARGET_START_IN_PROC_ARGS, new string[] { destTable.Label }, false);
                    // The transfer's row counts flow straight into this method's out parameters.
                    return this.TransferData(gTarget_DB_RF, item, itemState, gColumnComparator, gPanColOriginNames, gPanColConvertedNameStr, gParaValues.ToArray(), sourceTable, destTable, gbAutoGene4ThisEta, gPanColNames, out transRows, out cleanRows, out failRows);
                }
                else
                {
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TABLE_INFO_EMPTY_ARGS, new string[] { destTable.Label }, true);
                    return false;
                }
            }
            else
            {
                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.TARGET_CONNECT_FAIL_ARGS, new string[] { "1", sourceTable.Label }, true);
                return false;
            }
        }
        /// <summary>
        /// Returns true when both totals are zero, or, with Optimize_AllowFastDataCompare, when all
        /// three Options values match. 500 rows on both sides with equal Int64_0 and Int64_1 skip
        /// the transfer; 500 rows against 499 do not.
        /// </summary>
        private bool IsAlreadyInSync(App.SyncServices.ISyncTable sourceTable, App.SyncServices.ISyncTable destTable)
        {
            if (sourceTable.Options.Int64_2 == 0 && destTable.Options.Int64_2 == 0)
            {
                return true;
            }
            if (this.configInfo.Optimize_AllowFastDataCompare)
            {
                if (sourceTable.Options.Int64_2 == destTable.Options.Int64_2 &&
                    sourceTable.Options.Int64_0 == destTable.Options.Int64_0 &&
                    sourceTable.Options.Int64_1 == destTable.Options.Int64_1
                   )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Copies rows page by page over the source range from gFromNum to gToNum. Each pass sizes
        /// a window on both sides, reads both, and lets ApplyMapping fill gRangeSafe and gRange.
        /// gRangeSafe ranges are counted against the destination into deleteRows; gRange ranges are
        /// read from the source and written through WriteTable into addRows and failRows. The
        /// counts build up across passes and are mirrored into itemState as they change.
        /// </summary>
        private bool TransferData(App.SchemaSync.IExceptionFilter targetFilter, DBSyncProjectItem item, DBSyncProjectItemState itemState, CommDicString columnRenames, string selectSql, string keyColumnText, string[] keyParams,
                                        App.SyncServices.ISyncTable sourceTable, App.SyncServices.ISyncTable destTable, bool mergeMode, string[] keyColumns,
                                        out long addRows, out long deleteRows, out long failRows)
        {
            addRows = 0;
            deleteRows = 0;
            failRows = 0;
            // Three optional string transforms per item: language conversion, charset conversion
            // and forced charset. Each charset transform needs both of its names set.
            bool bTransConvert = (item.TransContent != null && item.TransContent.Convert_String_LangType != StringLanguageConversion.Null);
            bool bTransConvertCharset = (item.TransContent != null && 
                !string.IsNullOrEmpty(item.TransContent.Convert_String_CharsetTypeFrom) &&
                !string.IsNullOrEmpty(item.TransContent.Convert_String_CharsetTypeTo)
                );
            bool bTransForceCharset = (item.TransContent != null &&
                !string.IsNullOrEmpty(item.TransContent.Force_String_CharsetTypeFrom) && 
                !string.IsNullOrEmpty(item.TransContent.Force_String_CharsetTypeTo)
                );
            
            App.Codes.CharsetPair gGwa_1 = null;
            // When source and destination versions differ and Other_AutoChangeLatin1Charset is
            // set, a fixed pair is added. From a MySql source it maps Windows-1252 to the
            // configured charset; from any other source it maps the configured charset to
            // Windows-1252.
            if (sourceTable.SourceVersion != destTable.SourceVersion && !string.IsNullOrEmpty(this.configInfo.Other_AutoChangeLatin1Charset))
            {
                string latin1 = sourceTable.SourceVersion == TorlaLia.DataConnector.DBVersion.MySql ? "Windows-1252" : this.configInfo.Other_AutoChangeLatin1Charset;
                string utf8 = sourceTable.SourceVersion != TorlaLia.DataConnector.DBVersion.MySql ? "Windows-1252" : this.configInfo.Other_AutoChangeLatin1Charset;
                gGwa_1 = new App.Codes.CharsetPair(latin1, utf8);
            }
            bool bTransForAny =  (bTransConvert || bTransConvertCharset || bTransForceCharset || gGwa_1 != null);
            List<System.Data.DataColumn> dtcStringColsCache = null;
            App.Codes.ResultKind[] gTransMetic = null;
            App.Codes.CharsetMap gWords_cp = null;
            App.Codes.CharsetPair gWords_cp1 = null;
            // Merge-mode sources pause 1600 ms before the transfer starts.
            if (sourceTable.SourceMode == App.Modes.SyncMode.Merge)
            {
                System.Threading.Thread.Sleep(1600);
            }
            // Orders the configured transforms by their order values, lowest first. A language
            // order of 2 and a charset order of 1 run Active (charset) before Unknown (language).
            if (bTransForAny)
            {
                CommDicEx<App.Codes.ResultKind, int> procOrder = new CommDicEx<App.Codes.ResultKind, int>();
                if (bTransConvert) procOrder.Add(App.Codes.ResultKind.Unknown, item.TransContent.Convert_String_LangType_Order);
                if (bTransConvertCharset)
                {
                    gWords_cp = new App.Codes.CharsetMap(item.TransContent.Convert_String_CharsetTypeFrom, item.TransContent.Convert_String_CharsetTypeTo);
                    procOrder.Add(App.Codes.ResultKind.Active, item.TransContent.Convert_String_CharsetType_Order);
                }
                if (bTransForceCharset)
                {
                    gWords_cp1 = new App.Codes.CharsetPair(item.TransContent.Force_String_CharsetTypeFrom, item.TransContent.Force_String_CharsetTypeTo);
                    procOrder.Add(App.Codes.ResultKind.Inactive, item.TransContent.Force_String_CharsetType_Order);
                }
                procOrder.Sort(delegate(CommDicItemEx<App.Codes.ResultKind, int> item1, CommDicItemEx<App.Codes.ResultKind, int> item2) { return item1.Value - item2.Value; });
                gTransMetic = procOrder.GetAllKeys();
            }
            // Auto-increment handling needs Component_UseAutoIncrement and a true result from
            // smethod_3 on the destination columns. keyParams are passed only when the item has
            // TransContent and KeepStructNormal is off.
            bool bUseAutoIncrement = this.configInfo.Component_UseAutoIncrement && ProjectSyncHelpers.smethod_3(destTable.Columns, (item.TransContent == null || item.TransContent.KeepStructNormal) ? null : keyParams);
            itemState.TransedProgress = 0f;
            // EValueCount is refreshed from both tables' Priority here, at each pass and after
            // each write.
            itemState.EValueCount = sourceTable.Priority + destTable.Priority;
            
            // Page size for ComputeRange. With Buffer_PollingBufferSize 0 it follows the source
            // total, capped at Int32.MaxValue. 5,000,000 rows give 100,000 (500,000 in bulk mode),
            // 50,000 rows give 5,000 (100,000 in bulk mode), and 5,000 rows give 500, which is
            // raised to the 1,000 floor. A buffer size of 64 gives 64*1024/8 = 8192.
            int pagingPerSize = 0;
            if (this.configInfo.Buffer_PollingBufferSize == 0)
            {
                pagingPerSize = (int)System.Math.Min(sourceTable.Options.Int64_2, System.Int32.MaxValue);
                if (this.configInfo.Scenario_ForBulkDB)
                {
                    if (pagingPerSize > 1000000)
                    {
                        pagingPerSize /= 10;
                    }
                    else
                    {
                        pagingPerSize = 100000;
                    }
                }
                else if (pagingPerSize > 1000000)
                {
                    pagingPerSize = 100000;
                }
                else
                {
                    pagingPerSize /= 10;
                }
                if (pagingPerSize > 1000000)
                {
                    pagingPerSize = 1000000;
                }
            }
            else
            {
                pagingPerSize = (this.configInfo.Buffer_PollingBufferSize * 1024) / 8;
            }
            if (pagingPerSize < 1000)
            {
                pagingPerSize = 1000;
            }
            
            // Rows per batch. Blob-style tables take Buffer_BlobBufferSize directly. Others divide
            // the receive buffer in bytes by GetProgress() or by 142.4: a Buffer_ReceiveBufferSize
            // of 0, treated as 1024, without auto calculation gives 1024*1024/142.4 = 7363. The
            // result is clamped to 1..100000.
            bool bConvertBlobStyle = sourceTable.IsComplete();
            int perCountThisEta4Blob = 456;
            if (bConvertBlobStyle)
            {
                perCountThisEta4Blob = this.configInfo.Buffer_BlobBufferSize;
            }
            else
            {
                int limitTotal1024 = this.configInfo.Buffer_ReceiveBufferSize;
                if (limitTotal1024 == 0)
                {
                    limitTotal1024 = 1024;
                }
                if (this.configInfo.Optimize_AllowAutoCalcPerCount)
                {
                    float instcol = sourceTable.GetProgress();
                    perCountThisEta4Blob = (int)((limitTotal1024 * 1024f) / instcol);
                }
                else
                {
                    perCountThisEta4Blob = (int)((limitTotal1024 * 1024f) / 142.4f);
                }
            }
            if (perCountThisEta4Blob < 1)
            {
                perCountThisEta4Blob = 1;
            }
            else if (perCountThisEta4Blob > 100000)
            {
                perCountThisEta4Blob = 100000;
            }
            // lOp_Merge is the count handed to method_3 when combining. It is at least 50 for
            // non-blob tables and at least 1 for blob tables, and never above 200, so 7363 becomes
            // 200. Combining needs Buffer_CombineSendData and a value above 4.
            int lOp_Merge = perCountThisEta4Blob;
            if (bConvertBlobStyle)
            {
                if (lOp_Merge < 1) lOp_Merge = 1;
            }
            else
            {
                if (lOp_Merge < 50) lOp_Merge = 50;
            }
            if (lOp_Merge > 200) lOp_Merge = 200;
            
            bool bCombine = this.combineSendData && lOp_Merge > 4;
            // Merge mode joins the key columns through each connector for the named row reads;
            // other modes pass null.
            string gFillCharsetName = mergeMode ? sourceTable.Connector.JoinValues(keyColumns) : null;
            string gFillCharsetName2 = mergeMode ? destTable.Connector.JoinValues(keyColumns) : null;
            
            string gSelectSql = selectSql;
            // For a SQL Server source feeding MySql, the escaped SourceName column in the select
            // text is wrapped in CONVERT(BIGINT, ...) under the same alias.
            if (sourceTable.TargetVersion == TorlaLia.DataConnector.DBVersion.SQLServer && destTable.TargetVersion == TorlaLia.DataConnector.DBVersion.MySql)
            {
                string keyPanColNameHelp = sourceTable.Connector.EscapeName(sourceTable.SourceName);
                gSelectSql = gSelectSql.Replace(keyPanColNameHelp, string.Format("CONVERT(BIGINT,{0}) AS {0}", keyPanColNameHelp));
            }
            App.DataAccess.QueryCommand gSourceKeyCmd = mergeMode ? sourceTable.GetTableValues(gSelectSql, keyColumns) as App.DataAccess.QueryCommand : null;
            App.DataAccess.QueryCommand gTargetKeyCmd = mergeMode ? destTable.GetAllValues(keyColumns) as App.DataAccess.QueryCommand : null;
            
            // Adapter that WriteTable uses for every batch. ContinueUpdateOnError lets
            // DataAdapter.Update mark failing rows with errors instead of throwing, which is how
            // failRows gets counted.
            DbDataAdapter gCommand1_TarKey = destTable.GetTableValue(keyColumnText, keyParams) as DbDataAdapter;
            gCommand1_TarKey.ContinueUpdateOnError = this.configInfo.Content_ContinueUpdateOnError;
            
            long gFromNum = sourceTable.Options.Int64_1;
            long gToNum = sourceTable.Options.Int64_0;
            long gShiftNum = gFromNum;
            this.cancelSource.Token.ThrowIfCancellationRequested();
            object gTranSourceBlob = null;
            object gTranTargetBlob = null;
            // Value written into the destination Filter column of each row when source ids are in
            // use; it is computed once for the whole transfer.
            object gConverselVal = destTable.GetValue(this.sourceUniqueValue);
            
            App.SyncOptions.FilterSet gRange = new App.SyncOptions.FilterSet(pagingPerSize + 100, perCountThisEta4Blob);
            App.SyncOptions.FilterSet gRangeSafe = new App.SyncOptions.FilterSet(pagingPerSize + 100, 32767);
            // Progress per unit of the range. A range from 1 to 101 gives 0.01, so a pass starting
            // at 51 shows 0.5. A gToNum of 0 turns progress updates off.
            double gProgressPerSection = (gToNum == 0) ? 0 : (1.0 / (gToNum - gFromNum));
            int numAfterMerge = 0;
            // direct_2_1 stays true, so the destination is always read. direct_1_2 is off in
            // OldArchMode, which skips the gRangeSafe step.
            bool direct_1_2 = true;
            bool direct_2_1 = true;
            if (item.TransContent != null && item.TransContent.IsOldArchMode)
            {
                direct_1_2 = false;
            }
            bool bCheckCommValProperty_Rollback = this.configInfo.Check_CommValCheck;
            // With fast compare on and both sides incremental, a window whose start, end and count
            // match on both sides is skipped without reading any rows.
            bool bIncSpeedPrepare = (this.configInfo.Optimize_AllowFastDataCompare && (sourceTable.SourceMode == App.Modes.SyncMode.Incremental && destTable.SourceMode == App.Modes.SyncMode.Incremental));
            
            // gTransGroup lasts for the whole transfer and is handed to destTable.SetOptions when
            // auto-increment handling is on.
            using (App.SyncOptions.RowCursor gTransGroup = new App.SyncOptions.RowCursor(destTable.Connector))
            {
                while (true)
                {
                    // Tables passed to dtOpt_srcname.method_0 during a pass are tied to this using
                    // block, which ends with the pass.
                    using (App.Models.DataTableDisposer dtOpt_srcname = new App.Models.DataTableDisposer())
                    {
                        itemState.EValueCount = sourceTable.Priority + destTable.Priority;
                        gRange.method_0();
                        gRangeSafe.method_0();
                        
                        long gCrossStart = 0;
                        long gCrossEnd = 0;
                        long gSouNum_Cur = 0;
                        try
                        {
                            // Sizes this pass from gShiftNum and pagingPerSize. gCrossEnd marks
                            // the end of the window, and 0 means nothing is left.
                            sourceTable.ComputeRange(true, gShiftNum, 0, pagingPerSize, out gCrossStart, out gCrossEnd, out gSouNum_Cur);
                        }
                        catch (App.DataAccess.DbSyncException)
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TIMEOUT_ARGS, new string[] { "1" }, true);
                            return false;
                        }
                        catch
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_READ_FAIL_ARGS, new string[] { sourceTable.Label, "1" }, true);
                            return false;
                        }
                        
                        if (gCrossEnd == 0) break;
                        
                        long gCrossStart_2 = 0;
                        long gCrossEnd_2 = 0;
                        long gSouNum_Cur2 = 0;
                        try
                        {
                            // The destination is asked for the window that ends at the source's
                            // gCrossEnd.
                            destTable.ComputeRange(false, gShiftNum, gCrossEnd, 0, out gCrossStart_2, out gCrossEnd_2, out gSouNum_Cur2);
                        }
                        catch (App.DataAccess.DbSyncException)
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TIMEOUT_ARGS, new string[] { "2" }, true);
                            return false;
                        }
                        catch
                        {
                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_READ_FAIL_ARGS, new string[] { sourceTable.Label, "2" }, true);
                            return false;
                        }
                        
                        long gMyNumber = gCrossEnd;
                        
                        // A window counts when either side has an end above zero; the fast-compare
                        // check can still drop it.
                        bool bMyNumberValid = (gCrossEnd > 0 || gCrossEnd_2 > 0);
                        if (bMyNumberValid)
                        {
                          if (bIncSpeedPrepare)
                          {
                            if (gSouNum_Cur == gSouNum_Cur2 && gCrossEnd == gCrossEnd_2 && gCrossStart == gCrossStart_2)
                            {
                                bMyNumberValid = false;
                            }
                          }
                        }
                        
                        if (bMyNumberValid)
                        {
                            bool bSuccDt1Load = false;
                            try
                            {
                                // The row blobs are passed by ref and kept across passes. Merge
                                // mode reads with the joined key text.
                                if (mergeMode)
                                {
                                    bSuccDt1Load = sourceTable.TryReadNamedRow(ref gTranSourceBlob, gFillCharsetName, gShiftNum, gMyNumber, true);
                                }
                                else
                                {
                                    bSuccDt1Load = sourceTable.TryReadRow(ref gTranSourceBlob, gShiftNum, gMyNumber, true);
                                }
                            }
                            catch (App.DataAccess.DbSyncException)
                            {
                                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TIMEOUT_ARGS, new string[] { "1" }, true);
                                return false;
                            }
                            catch (System.Exception exInner01)
                            {
                                
                                // Out of memory is first reported with its own message, then the
                                // read failure message replaces it on itemState.
                                if (exInner01 is System.OutOfMemoryException)
                                {
                                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYSTEM_OUT_OF_MEMORY, null, true);
                                }
                                
                                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_READ_FAIL_ARGS, new string[] { sourceTable.Label, "1" }, true);
                                return false;
                            }
                            this.cancelSource.Token.ThrowIfCancellationRequested();
                            
                            bool bSuccDt2Load = false;
                            if (direct_2_1)
                            {
                                try
                                {
                                    if (mergeMode)
                                    {
                                        bSuccDt2Load = destTable.TryReadNamedRow(ref gTranTargetBlob, gFillCharsetName2, gShiftNum, gMyNumber, false);
                                    }
                                    else
                                    {
                                        bSuccDt2Load = destTable.TryReadRow(ref gTranTargetBlob, gShiftNum, gMyNumber, false);
                                    }
                                }
                                catch (App.DataAccess.DbSyncException)
                                {
                                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TIMEOUT_ARGS, new string[] { "2" }, true);
                                    return false;
                                }
                                catch (System.Exception exInner02)
                                {
                                    
                                    if (exInner02 is System.OutOfMemoryException)
                                    {
                                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYSTEM_OUT_OF_MEMORY, null, true);
                                    }
                                    
                                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_READ_FAIL_ARGS, new string[] { sourceTable.Label, "2" }, true);
                                    return false;
                                }
                            }
                            this.cancelSource.Token.ThrowIfCancellationRequested();
                            
                            if (gProgressPerSection != 0)
                            {
                                // Progress reflects the start of the current window.
                                itemState.TransedProgress = (float)(gProgressPerSection * (gShiftNum - gFromNum));
                            }
                            
                            // Nothing is applied when neither read returned rows.
                            if (bSuccDt1Load || bSuccDt2Load)
                            {
                                if (mergeMode)
                                {
                                    sourceTable.ApplyMappingSet(gTranSourceBlob as ns49.RowSetA, gTranTargetBlob as ns49.RowSetA, gRange, gRangeSafe);
                                }
                                else
                                {
                                    sourceTable.ApplyMapping(gTranSourceBlob as ns49.RowSetB, gTranTargetBlob as ns49.RowSetB, gRange, gRangeSafe);
                                }
                                
                                if (direct_1_2)
                                {
                                    // When combining, gRangeSafe is regrouped by method_3 with
                                    // lOp_Merge before use.
                                    if (bCombine)
                                    {
                                        gRangeSafe.method_3(destTable, lOp_Merge, false);
                                    }
                                    if (gRangeSafe.Count > 0)
                                    {
                                        DbTransaction tran = null;
                                        // All gRangeSafe ranges of a pass share one transaction
                                        // when Optimize_AllowTransaction is on. A failure rolls it
                                        // back and ends the item, naming the failing range.
                                        if (this.configInfo.Optimize_AllowTransaction)
                                        {
                                            tran = destTable.GetSnapshot() as DbTransaction;
                                        }
                                        foreach (App.SyncOptions.FilterSet.RangeFilter currentRang in gRangeSafe)
                                        {
                                            try
                                            {
                                                long lRecordsEffected = 0;
                                                if (mergeMode)
                                                {
                                                    lRecordsEffected = destTable.CountFilteredRows(currentRang, keyColumns, gTargetKeyCmd, tran);
                                                }
                                                else
                                                {
                                                    lRecordsEffected = destTable.CountKeyRows(currentRang, tran);
                                                }
                                                App.Models.LongCounter.smethod_0(ref deleteRows, lRecordsEffected);
                                                itemState.DeleteCount = deleteRows;
                                                itemState.FailCount = failRows;
                                                // Running destination total: the starting total plus
                                                // rows added minus rows counted here. A start of
                                                // 1,000 with 300 added and 50 counted gives 1,250.
                                                itemState.DestTotalCount = destTable.Options.Int64_2 + (addRows - deleteRows);
                                                itemState.EValueCount = sourceTable.Priority + destTable.Priority;
                                            }
                                            catch (System.Exception)
                                            {
                                                if (tran != null) { try { tran.Rollback(); } catch { } tran = null; }
                                                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_QUERY_RANGE_FAIL_ARGS, new string[] { destTable.Label, currentRang.FIRST_TIME + "", currentRang.LAST_TIME + "" }, true);
                                                return false;
                                            }
                                        }
                                        if (tran != null) { tran.Commit(); }
                                    }
                                }
                                this.cancelSource.Token.ThrowIfCancellationRequested();
                                
                                if (bCombine)
                                {
                                    gRange.method_3(sourceTable, lOp_Merge, true);
                                }
                                // Each outer step writes one batch. Without combining, a batch is
                                // one range. With combining, ranges are read and merged until the
                                // merged table exceeds perCountThisEta4Blob rows: three ranges of
                                // 100 rows with a limit of 250 merge into one batch of 300, and
                                // idx then moves past the third range.
                                for (int idx = 0; idx < gRange.Count; idx++)
                                {
                                    System.Data.DataTable srcTable_single = null;
                                    long? ownerBegin = null;
                                    long? ownerEnd = null;
                                    while (idx < gRange.Count)
                                    {
                                        App.SyncOptions.FilterSet.RangeFilter currentRang = gRange[idx];
                                        // ownerBegin keeps the first range's FIRST_TIME. ownerEnd
                                        // follows the last range read, or becomes null when that
                                        // range has MUSID_COER set. Both values serve only for
                                        // messages and progress.
                                        if (ownerBegin == null)
                                        {
                                            ownerBegin = currentRang.FIRST_TIME;
                                        }
                                        if (currentRang.MUSID_COER == null)
                                        {
                                            ownerEnd = currentRang.LAST_TIME;
                                        }
                                        else
                                        {
                                            ownerEnd = null;
                                        }
                                        System.Data.DataTable srcTable_loop = null;
                                        try
                                        {
                                            if (mergeMode)
                                            {
                                                srcTable_loop = sourceTable.GetColumnValueFilter(gSelectSql, currentRang, keyColumns, gSourceKeyCmd) as System.Data.DataTable;
                                            }
                                            else
                                            {
                                                srcTable_loop = sourceTable.GetColumnValue(gSelectSql, currentRang) as System.Data.DataTable;
                                            }
                                        }
                                        catch (App.DataAccess.DbSyncException)
                                        {
                                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TIMEOUT_ARGS, new string[] { "1" }, true);
                                            return false;
                                        }
                                        catch (System.Exception exInner)
                                        {
                                            // Any other read error leaves srcTable_loop null, and
                                            // the check below reports the range as unreadable.
                                            if (exInner is System.OutOfMemoryException)
                                            {
                                                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYSTEM_OUT_OF_MEMORY, null, true);
                                            }
                                        }
                                        if (srcTable_loop == null)
                                        {
                                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_RANGE_READ_FAIL_ARGS, new string[] { sourceTable.Label, currentRang.FIRST_TIME + "", currentRang.LAST_TIME + "" }, true);
                                            return false;
                                        }
                                        dtOpt_srcname.method_0(srcTable_loop);
                                        this.cancelSource.Token.ThrowIfCancellationRequested();
                                        if (srcTable_loop.Rows.Count != 0)
                                        {
                                            // Renames each column named by String_0 to Prop_0. A
                                            // rename onto a name that already exists raises
                                            // DuplicateNameException and ends the item, listing
                                            // the pairs.
                                            if (columnRenames.Count > 0)
                                            {
                                                try
                                                {
                                                    foreach (CommDicItem<string> ccParamCur in columnRenames)
                                                    {
                                                        DataColumn dcByvar = srcTable_loop.Columns[ccParamCur.String_0];
                                                        if (dcByvar != null)
                                                        {
                                                            dcByvar.ColumnName = ccParamCur.Prop_0;
                                                        }
                                                    }
                                                }
                                                catch (System.Data.DuplicateNameException)
                                                {
                                                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_REPEAT_COL_CONVERT_ARGS, new string[] { destTable.Label, App.Models.StringHelper.smethod_16(columnRenames.method_2(), "/", null, null, true) }, true);
                                                    return false;
                                                }
                                            }
                                            // Adds the destination Filter column and puts
                                            // gConverselVal in every row. If the read already has
                                            // that column, the InvalidOperationException is not
                                            // caught here and ends the item through SyncItem's
                                            // general catch.
                                            if (sourceIdFilter != null || (item.TransContent != null && item.TransContent.IsMultiSource))
                                            {
                                                System.Data.DataColumn dc_check_adx = srcTable_loop.Columns[destTable.Filter];
                                                if (dc_check_adx != null)
                                                {
                                                    throw new System.InvalidOperationException();
                                                }
                                                string tmpFieldName = destTable.Filter;
                                                srcTable_loop.Columns.Add(tmpFieldName, destTable.ValueType);
                                                foreach (System.Data.DataRow rowCur in srcTable_loop.Rows)
                                                {
                                                    rowCur[tmpFieldName] = gConverselVal;
                                                }
                                                // AcceptChanges clears the Modified state left by
                                                // filling the new column, because DataRow.SetAdded
                                                // below accepts only rows in the Unchanged state.
                                                srcTable_loop.AcceptChanges();
                                            }
                                            // Marking every row Added makes DataAdapter.Update
                                            // issue inserts for them.
                                            foreach (System.Data.DataRow currentDataRow in srcTable_loop.Rows)
                                            {
                                                currentDataRow.SetAdded();
                                            }
                                            // The first non-empty read becomes the batch table,
                                            // and later reads are merged into it.
                                            if (srcTable_single == null)
                                            {
                                                srcTable_single = srcTable_loop;
                                            }
                                            else
                                            {
                                                srcTable_single.Merge(srcTable_loop);
                                            }
                                        }
                                        // With combining on, reading continues while the merged
                                        // batch has at most perCountThisEta4Blob rows; otherwise
                                        // it stops after one range.
                                        if (this.combineSendData)
                                        {
                                            if (srcTable_single == null || srcTable_single.Rows.Count <= perCountThisEta4Blob)
                                            {
                                                idx = idx+1;
                                                continue;
                                            }
                                        }
                                        break;
                                    }
                                    
                                    // Nothing is written when every range in the batch read empty.
                                    if (srcTable_single != null && srcTable_single.Rows.Count > 0)
                                    {
                                        dtOpt_srcname.method_0(srcTable_single);
                                        // A batch without a FIRST_TIME is labelled from 0.
                                        if (ownerBegin == null) ownerBegin = 0;
                                        try
                                        {
                                            // SetOptions runs on the destination before the write.
                                            // With maxConnRetry at 1 or below it runs only for the
                                            // first batch, because the flag is then cleared.
                                            if (bUseAutoIncrement)
                                            {
                                                destTable.SetOptions(gTransGroup);
                                                if (this.maxConnRetry <= 1)
                                                {
                                                    bUseAutoIncrement = false;
                                                }
                                            }
                                            if (bTransForAny)
                                            {
                                                /* 转换 */
                                                if (dtcStringColsCache == null || dtcStringColsCache[0].Table != srcTable_single)
                                                {
                                                    List<System.Data.DataColumn> dtcStringCols = new List<DataColumn>();
                                                    foreach (System.Data.DataColumn curDataCol in srcTable_single.Columns)
                                                    {
                                                        if (curDataCol.DataType == App.Models.ColumnTypes.type_0)
                                                        {
                                                            dtcStringCols.Add(curDataCol);
                                                        }
                                                    }
                                                    if (dtcStringCols.Count > 0)
                                                    {
                                                        dtcStringColsCache = dtcStringCols;
                                                    }
                                                    else
                                                    {
                                                        dtcStringColsCache = null;
                                                    }
                                                }
                                                
                                                // The fixed Windows-1252 pair runs first, before the
                                                // ordered transforms, and failures on single cells
                                                // are ignored.
                                                if (gGwa_1 != null && dtcStringColsCache != null)
                                                {
                                                    foreach (System.Data.DataRow loopDataRow in srcTable_single.Rows)
                                                    {
                                                        foreach (System.Data.DataColumn loopDataCol in dtcStringColsCache)
                                                        {
                                                            try
                                                            {
                                                                loopDataRow[loopDataCol] = gGwa_1.method_0(loopDataRow[loopDataCol]);
                                                            } catch { }
                                                        }
                                                    }
                                                }
                                                // Without string columns, the transforms are turned
                                                // off for all later batches of this item.
                                                if (dtcStringColsCache == null)
                                                {
                                                    bTransForAny = false;
                                                }
                                                else
                                                {
                                                    App.Codes.ResultKind[] procTypePass = gTransMetic;
                                                    for (int pos = 0; pos < procTypePass.Length; pos ++)
                                                    {
                                                        App.Codes.ResultKind procCur = procTypePass[pos];
                                                        // Each transform rewrites every string cell of every
                                                        // row. An unknown kind throws NotSupportedException,
                                                        // which the catches below handle.
                                                        switch(procCur)
                                                        {
                                                            case App.Codes.ResultKind.Unknown:
                                                                foreach (System.Data.DataRow loopDataRow in srcTable_single.Rows)
                                                                {
                                                                    foreach (System.Data.DataColumn loopDataCol in dtcStringColsCache)
                                                                    {
                                                                        loopDataRow[loopDataCol] = App.Codes.Class50.smethod_1(loopDataRow[loopDataCol], item.TransContent.Convert_String_LangType);
                                                                    }
                                                                }
                                                                break;
                                                            case App.Codes.ResultKind.Active:
                                                                foreach (System.Data.DataRow loopDataRow in srcTable_single.Rows)
                                                                {
                                                                    foreach (System.Data.DataColumn loopDataCol in dtcStringColsCache)
                                                                    {
                                                                        loopDataRow[loopDataCol] = gWords_cp.method_0(loopDataRow[loopDataCol]);
                                                                    }
                                                                }
                                                                break;
                                                            case App.Codes.ResultKind.Inactive:
                                                                foreach (System.Data.DataRow loopDataRow in srcTable_single.Rows)
                                                                {
                                                                    foreach (System.Data.DataColumn loopDataCol in dtcStringColsCache)
                                                                    {
                                                                        loopDataRow[loopDataCol] = gWords_cp1.method_0(loopDataRow[loopDataCol]);
                                                                    }
                                                                }
                                                                break;
                                                            default:
                                                                throw new System.NotSupportedException();
                                                        }
                                                        this.cancelSource.Token.ThrowIfCancellationRequested();
                                                    }
                                                }
                                            }
                                            // With Check_CommValCheck on, any cell for which
                                            // sourceTable.IsValueEqual returns true is replaced by
                                            // DBNull before writing.
                                            if (bCheckCommValProperty_Rollback)
                                            {
                                                foreach (System.Data.DataRow loopDataRow in srcTable_single.Rows)
                                                {
                                                    foreach (System.Data.DataColumn loopDataCol in srcTable_single.Columns)
                                                    {
                                                        if (sourceTable.IsValueEqual(loopDataRow[loopDataCol]))
                                                        {
                                                            loopDataRow[loopDataCol] = System.DBNull.Value;
                                                        }
                                                    }
                                                }
                                            }
                                            // After the write, rows carrying errors count as
                                            // failed and the rest as added. numAfterMerge is also
                                            // passed to ReportTraffic when a handler is set.
                                            this.WriteTable(sourceTable, destTable, gCommand1_TarKey, srcTable_single);
                                            numAfterMerge = 0;
                                            foreach (System.Data.DataRow currentDataRow in srcTable_single.Rows)
                                            {
                                                if (currentDataRow.HasErrors)
                                                {
                                                    App.Models.LongCounter.smethod_0(ref failRows, 1);
                                                }
                                                else
                                                {
                                                    numAfterMerge++;
                                                }
                                            }
                                            App.Models.LongCounter.smethod_0(ref addRows, numAfterMerge);
                                            if (App.Models.ProgressHub<MailCallbacks.MailHandlers>.Instance.ReportTraffic != null)
                                            {
                                                App.Models.ProgressHub<MailCallbacks.MailHandlers>.Instance.ReportTraffic(numAfterMerge);
                                            }
                                            itemState.AddCount = addRows;
                                            itemState.FailCount = failRows;
                                            itemState.DestTotalCount = destTable.Options.Int64_2 + (addRows-deleteRows);
                                            itemState.EValueCount = sourceTable.Priority + destTable.Priority;
                                            // Progress moves to the batch end only when ownerEnd
                                            // is known and not zero.
                                            if (gProgressPerSection != 0)
                                            {
                                                if (ownerEnd != null && ownerEnd.Value != 0)
                                                {
                                                    itemState.TransedProgress = (float)(gProgressPerSection * (ownerEnd.Value - gFromNum));
                                                }
                                            }
                                            // Optional throttle of downSpeed milliseconds after
                                            // each batch.
                                            if (this.downSpeed > 0)
                                            {
                                                System.Threading.Thread.Sleep(this.downSpeed);
                                            }
                                        }
                                        catch (ns53.DataWriteException)
                                        {
                                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.TARGET_CONVERT_PROFILE_ERR_ARGS, new string[] { sourceTable.Label, ownerBegin + "", ownerEnd + "" }, true);
                                            return false;
                                        }
                                        catch (System.InvalidCastException)
                                        {
                                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_DATA_TYPE_CONVERT_FAIL_ARGS, new string[] { sourceTable.Label, ownerBegin + "", ownerEnd + "" }, true);
                                            return false;
                                        }
                                        catch (System.Data.DBConcurrencyException ex)
                                        {
                                            this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_TRANER_TABLE_FAIL_ARGS, new string[] { destTable.Label, ownerBegin + "", ownerEnd + "", this.TrimErrorMessage(ex) }, true);
                                            return false;
                                        }
                                        catch (System.Exception ex20)
                                        {
                                            // WriteTable rethrows errors that mention
                                            // .TdsExecuteRPC as a new exception carrying that
                                            // text. This check matches it and reports it as a bad
                                            // table structure.
                                            if ((ex20.Message ?? "").IndexOf("TdsExecuteRPC") >= 0)
                                            {
                                                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_TRANER_TABLE_FAIL_ARGS, new string[] { destTable.Label, ownerBegin + "", ownerEnd + ":Bad Table Structure", this.TrimErrorMessage(ex20) }, true);
                                                return false;
                                            }
                                            else
                                            {
                                                
                                                // For any other error, a destination whose connector
                                                // is not IsReadOnly is reported as a side 2 timeout.
                                                // Otherwise targetFilter sorts the error into a
                                                // timeout, a fatal error or a general write failure.
                                                if (!destTable.Connector.IsReadOnly)
                                                {
                                                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_TIMEOUT_ARGS, new string[] { "2" }, true);
                                                    return false;
                                                }
                                                
                                                if (targetFilter.IsTimeout(ex20))
                                                {
                                                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_TRANER_PROP_FAIL_ARGS, new string[] { destTable.Label, ownerBegin + "", ownerEnd + "", this.TrimErrorMessage(ex20) }, true);
                                                }
                                                else if (targetFilter.IsFatal(ex20))
                                                {
                                                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_TRANER_FOREIGN_ARGS, new string[] { destTable.Label, ownerBegin + "", ownerEnd + "", this.TrimErrorMessage(ex20) }, true);
                                                }
                                                else
                                                {
                                                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_TRANER_TABLE_FAIL_ARGS, new string[] { destTable.Label, ownerBegin + "", ownerEnd + "", this.TrimErrorMessage(ex20) }, true);
                                                }
                                                return false;
                                            }
                                        }
                                        
                                    }
                                    this.cancelSource.Token.ThrowIfCancellationRequested();
                                }
                                this.cancelSource.Token.ThrowIfCancellationRequested();
                            }
                        }
                        
                        // The next pass starts right after this window. With gFromNum 1, gToNum
                        // 250000 and windows ending at 100000, 200000 and 250000, the loop ends
                        // when gShiftNum becomes 250001.
                        gShiftNum = gCrossEnd + 1;
                        if (gShiftNum > gToNum) break;
                        this.cancelSource.Token.ThrowIfCancellationRequested();
                    }
                }
            }
            // The range sets are cleared again after the loop, and the final EValueCount is
            // recorded.
            gRange.method_0();
            gRangeSafe.method_0();
            itemState.EValueCount = sourceTable.Priority + destTable.Priority;
            return true;
        }
        /// <summary>
        /// Makes sure the source id column exists on one side. When the column was just added, or
        /// Optimize_AllowOptimizeDest is on, it also runs SetOption on the table's Filter column.
        /// side is 1 or 2 for messages, and the method returns false after reporting any failure.
        /// </summary>
        private bool EnsureSourceIdColumn(bool isTarget, App.SyncServices.ISyncTable table, string side, DBSyncProjectItemState itemState,
                                App.SchemaSync.IExceptionFilter exceptionFilter
            )
        {
            bool needDrop = false;
            // When TryApply returns false, ApplyChange is called, and needDrop records that it
            // succeeded.
            if (!table.TryApply(isTarget, TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress.DEFAULT_SOURCE_ID_FIELD_NAME, this.sourceUniqueValue))
            {
                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_COLUMN_INVALLID_ARGS, new string[] { side, table.Label }, false);
                try
                {
                    table.ApplyChange(isTarget, TorlaLia.SyncNavigator.SyncLib.Entity.SyncAddress.DEFAULT_SOURCE_ID_FIELD_NAME, this.sourceUniqueValue);
                    needDrop = true;
                }
                catch
                {
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_COLUMN_AD_FIELD_FAIL_ARGS, new string[] { side, table.Label }, true);
                    return false;
                }
            }
            // The same Optimize_AllowOptimizeDest setting governs both sides here.
            if (needDrop || this.configInfo.Optimize_AllowOptimizeDest)
            {
                this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SYNC_INDEXKEY_OPTIMIZE_START_ARGS, new string[] { side, table.Label }, false, null, false);
                try
                {
                    table.SetOption(table.Filter, false);
                }
                catch (System.Exception ex)
                {
                    if (exceptionFilter.IsDuplicate(ex))
                    {
                        this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_KEY_NAME_DUP_ERR_ARGS, new string[] { side, table.Label, table.Filter }, true);
                        return false;
                    }
                    this.SetItemMessage(itemState, DBSyncProjectStateMessageCode.SOURCE_INDEXKEY_OPTIMIZE_FAIL_ARGS, new string[] { side, table.Label }, true);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Writes one batch through the shared adapter. Batches of more than one row run in a
        /// destination transaction when Optimize_AllowTransaction is on, while single rows run
        /// without one. The transaction is committed only after Update returns.
        /// </summary>
        private void WriteTable(App.SyncServices.ISyncTable sourceTable, App.SyncServices.ISyncTable destTable, DbDataAdapter adapter, System.Data.DataTable table)
        {
            // Clears any transaction left from an earlier batch, since every batch of the item
            // uses this adapter.
            adapter.InsertCommand.Transaction = null;
            adapter.SelectCommand.Transaction = null;

            if (table.Rows.Count > 1 && this.configInfo.Optimize_AllowTransaction)
            {
                DbTransaction tran = destTable.GetSnapshot() as DbTransaction;
                adapter.InsertCommand.Transaction = tran;
                adapter.SelectCommand.Transaction = tran;
            }
            try
            {
                adapter.Update(table);
                if (this.maxConnRetry > 1)
                {
                    if (!destTable.Connector.IsReadOnly)
                    {
                        throw new App.DataAccess.DbSyncException();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Rolls back whatever transaction is attached, ignores rollback errors and then
                // detaches it from both commands.
                try
                {
                    if (adapter.InsertCommand.Transaction != null)
                    {
                        adapter.InsertCommand.Transaction.Rollback();
                    }
                }
                catch { }

                adapter.InsertCommand.Transaction = null;
                adapter.SelectCommand.Transaction = null;
                
                // With maxConnRetry above 1, a DbSyncException ends in destTable.Finish() and the
                // method returns normally. Any other exception is rethrown, as a new exception
                // when its logged text contains .TdsExecuteRPC, so TransferData can match it by
                // message.
                if (this.maxConnRetry > 1 && ex is App.DataAccess.DbSyncException)
                {
                    destTable.Finish();
                }
                else
                {
                    if (ex != null)
                    {
                        string exp = App.Models.ExceptionLogger.smethod_3(ex) + "";
                        if (exp.IndexOf(".TdsExecuteRPC") >= 0)
                        {
                            throw new System.Exception(".TdsExecuteRPC Error");
                        }
                    }
                    throw ex;
                }
            }
            if (adapter.InsertCommand.Transaction != null)
            {
                adapter.InsertCommand.Transaction.Commit();
                adapter.InsertCommand.Transaction = null;
                adapter.SelectCommand.Transaction = null;
            }
        }
        /// <summary>
        /// Sets the project's message code, args and, when given, its progress. The message is
        /// logged only when needLog is true and Other_WriteSyncLog is on; callers pass needLog
        /// false for frequent status steps.
        /// </summary>
        private void SetProjectMessage(DBSyncProjectStateMessageCode messageCode, string[] args, bool isError, float? progress = null, bool needLog = true)
        {
            this.projectState.MessageCode = (int)messageCode;
            this.projectState.MessageArgs = args;
            if (progress.HasValue)
            {
                this.projectState.TransedProgress = progress.Value;
            }
            if (needLog && this.writeSyncLog)
            {
                ns69.LogFormatter<LogMessageMapping.LogEntryType>.Write(LogMessageMapping.LogEntryFactory2.Create((isError ? LogType.Error : LogType.Info), DBSyncLogID.SYNC_GLOBAL_STATE_MESSAGE, this.sourceId, new string[] { ns69.LogFormatter<LogMessageMapping.LogEntryType>.smethod_3(messageCode) }, args));
            }
        }
        /// <summary>
        /// Item-level twin of SetProjectMessage. It writes to the given itemState but logs under
        /// the same SYNC_GLOBAL_STATE_MESSAGE id and sourceId.
        /// </summary>
        private void SetItemMessage(DBSyncProjectItemState itemState, DBSyncProjectStateMessageCode messageCode, string[] args, bool isError, float? progress = null, bool needLog = true)
        {
            itemState.MessageCode = (int)messageCode;
            itemState.MessageArgs = args;
            if (progress.HasValue)
            {
                itemState.TransedProgress = progress.Value;
            }

            if (needLog && this.writeSyncLog)
            {
                ns69.LogFormatter<LogMessageMapping.LogEntryType>.Write(LogMessageMapping.LogEntryFactory2.Create((isError ? LogType.Error : LogType.Info), DBSyncLogID.SYNC_GLOBAL_STATE_MESSAGE, this.sourceId, new string[] { ns69.LogFormatter<LogMessageMapping.LogEntryType>.smethod_3(messageCode) }, args));
            }
        }
        /// <summary>
        /// Only the first configured notifier is used. CustomConds 1 sends only after success, 2
        /// only after failure, and any other value always sends. A failure while sending is
        /// reported as a project error and does not change the run result.
        /// </summary>
        private void SendNotification(bool isSucc)
        {
            if (this.projectInfo.OuterNotifier != null && this.projectInfo.OuterNotifier.Count > 0)
            {
                try
                {
                    bool needSend = true;
                    ExternalNotifierObject curNotify = this.projectInfo.OuterNotifier[0];
                    switch (curNotify.CustomConds)
                    {
                        case "1":
                        {
                            if (!isSucc) needSend = false;
                            break;
                        }
                        case "2":
                        {
                            if (isSucc) needSend = false;
                            break;
                        }
                    }
                    if (needSend)
                    {
                        this.SetProjectMessage(DBSyncProjectStateMessageCode.SYNC_GLOBAL_SEND_NOTIFY_ING, null, false, null, false);
                        // The notifier is called with projectState and the success flag as its
                        // arguments.
                        ns55.NotifierInvoker.smethod_0(curNotify, new object[] { this.projectState, isSucc }, ProjectSyncHelpers.smethod_4, App.Models.ProgressHub<MailCallbacks.MailHandlers>.Instance.FindSenderByLogin);
                    }
                }
                catch (System.Exception ex)
                {
                    this.SetProjectMessage(DBSyncProjectStateMessageCode.ERROR_COMMON_ARGS, new string[] { this.TrimErrorMessage(ex) }, true);
                }
            }
        }
    }
}
