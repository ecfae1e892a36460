/*
 * Keeps a list of project task items with their schedules and feeds them into a bounded task pool,
 * either when a user starts one by id or when a timer-driven RunWork pass finds a schedule due.
 * Every method that reads or changes taskList or the pool takes the syncRoot lock, and the public
 * getters return results passed through ObjectCloner.Clone rather than the live objects.
 * LoadMonitorTask must run before RunWork does anything, because it sets the isRunning gate;
 * StopAllRunning clears that gate again. Derived classes supply the task list, the job instances,
 * single-item lookup and result notification.
 */
namespace SyncScheduling
{
    using TorlaLia.CommLibrary.Entity;
    using TorlaLia.DevFrameworkLib.TaskSchedule.Entity;
    using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
    using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.Entity;
    using TorlaLia.SyncNavigator.CommLib.SyncService.Entity;
    using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
    using LogMessageMapping;
    using ns31;
    using ns35;
    using ns37;
    using ns38;
    using Configuration;
    using App.Models;
    using ns69;
    using ns73;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    public abstract partial class TaskScheduleRunner<TProjectInfo, TProjectInfoColl, TProjectState, TProjectStateColl, TProjectItemState, TProjectItemStateColl, TScheduleInfo, TScheduleInfoColl, TScheduleState, TScheduleStateColl, TInstance> : ProgressHub<TInstance> where TProjectInfo: BaseSyncProjectInfo where TProjectInfoColl: BaseIdeList<TProjectInfo> where TProjectState: BaseSyncProjectState where TProjectStateColl: BaseIdeList<TProjectState> where TProjectItemState: BaseSyncProjectState where TProjectItemStateColl: BaseIdeList<TProjectItemState> where TScheduleInfo: BaseSyncTaskScheduleInfo where TScheduleInfoColl: BaseIdeList<TScheduleInfo> where TScheduleState: BaseSyncTaskScheduleState where TScheduleStateColl: BaseIdeList<TScheduleState> where TInstance: TaskScheduleRunner<TProjectInfo, TProjectInfoColl, TProjectState, TProjectStateColl, TProjectItemState, TProjectItemStateColl, TScheduleInfo, TScheduleInfoColl, TScheduleState, TScheduleStateColl, TInstance>
    {
        /// <summary>
        /// Interval handed to TaskScheduleHelper.IsDue for both interval schedules and the restart
        /// plan; volatile because it is read outside any lock decision.
        /// </summary>
        private volatile int syncTimerInterval = ServiceConfig.SyncTimerInterval;
        /// <summary>
        /// Guarded by syncRoot; replaced wholesale by ReloadTaskList and edited per project by
        /// RemoveTask.
        /// </summary>
        private List<TaskItem> taskList = new List<TaskItem>();
        /// <summary>
        /// Pool of queued and running jobs, looked up by project id through Contains and Stop.
        /// </summary>
        private TaskPool<ScheduleJob> taskPool = new TaskPool<ScheduleJob>();
        /// <summary>
        /// Gate for RunWork: set by LoadMonitorTask, cleared by StopAllRunning.
        /// </summary>
        private volatile bool isRunning;
        /// <summary>
        /// Restart plan checked at the end of each RunWork pass; null when none was loaded or the
        /// loaded one is not in use.
        /// </summary>
        private TaskScheduleObject monitorTask;

        protected TaskScheduleRunner()
        {
        }

        /// <summary>
        /// Supplies the full set of task items that ReloadTaskList installs.
        /// </summary>
        protected abstract List<TaskItem> OnLoadTaskListData();
        /// <summary>
        /// Locks on the schedule object itself rather than syncRoot, so it can be called from
        /// inside or outside the runner lock.
        /// </summary>
        protected static void PostponeNextTime(TaskScheduleObject scheduleObject)
        {
            object temp2 = scheduleObject;
            Monitor.Enter(temp2);
            try
            {
                // For example, with AutorunInterval at 60 the next run becomes one minute from
                // now.
                scheduleObject.NextTime = new DateTime?(DateTime.Now.AddSeconds((double)ServiceConfig.AutorunInterval));
            }
            finally
            {
                Monitor.Exit(temp2);
            }
        }

        /// <summary>
        /// Only selected items with a non-null, non-empty ScheduleMap contribute, one entry per
        /// schedule.
        /// </summary>
        public TScheduleStateColl GetScheduleStates()
        {
            TScheduleStateColl local;
            object temp1 = syncRoot;
            Monitor.Enter(temp1);
            try
            {
                local = Activator.CreateInstance<TScheduleStateColl>();
                foreach (TaskItem class2 in this.taskList)
                {
                    if ((class2.IsSelected && (class2.ScheduleMap != null)) && (class2.ScheduleMap.Count > 0))
                    {
                        using (Dictionary<TScheduleInfo, TScheduleState>.Enumerator enumerator2 = class2.ScheduleMap.GetEnumerator())
                        {
                            while (enumerator2.MoveNext())
                            {
                                KeyValuePair<TScheduleInfo, TScheduleState> pair = enumerator2.Current;
                                // Copies expiry and next time from the schedule info onto the live
                                // state object before it is passed through the cloner, so the
                                // returned state reflects current timing.
                                pair.Value.IsExpired = pair.Key.IsExpired;
                                pair.Value.NextTime = pair.Key.NextTime;
                                // Each state goes through ObjectCloner.Clone before being added to
                                // the result collection.
                                local.Items.Add(ObjectCloner.Clone<TScheduleState>(pair.Value));
                            }
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(temp1);
            }
            return local;
        }

        /// <summary>
        /// Returns an empty collection, not null, when no item is in use.
        /// </summary>
        public TProjectStateColl GetProjectStates()
        {
            TProjectStateColl local;
            object temp1 = syncRoot;
            Monitor.Enter(temp1);
            try
            {
                local = Activator.CreateInstance<TProjectStateColl>();
                foreach (TaskItem class2 in this.taskList)
                {
                    // Items whose project is not marked IsUsed are left out.
                    if (class2.ProjectInfo.IsUsed)
                    {
                        local.Items.Add(ObjectCloner.Clone<TProjectState>(class2.ProjectState));
                    }
                }
            }
            finally
            {
                Monitor.Exit(temp1);
            }
            return local;
        }

        /// <summary>
        /// Returns the first in-use item with a matching id, passed through ObjectCloner.Clone.
        /// </summary>
        public TProjectState GetProjectState(long projectId)
        {
            object temp1 = syncRoot;
            Monitor.Enter(temp1);
            try
            {
                foreach (TaskItem current in this.taskList)
                {
                    if (current.ProjectInfo.IsUsed && (current.ProjectInfo.Id == projectId))
                    {
                        return ObjectCloner.Clone<TProjectState>(current.ProjectState);
                    }
                }
                // With TProjectState constrained to a class, this is null when no in-use project
                // has the id.
                return default(TProjectState);
            }
            finally
            {
                Monitor.Exit(temp1);
            }
        }

        /// <summary>
        /// Same lookup as GetProjectState but returns the item-level state collection; null when
        /// nothing matches.
        /// </summary>
        public TProjectItemStateColl GetProjectItemStates(long projectId)
        {
            object temp1 = syncRoot;
            Monitor.Enter(temp1);
            try
            {
                foreach (TaskItem current in this.taskList)
                {
                    if (current.ProjectInfo.IsUsed && (current.ProjectInfo.Id == projectId))
                    {
                        return ObjectCloner.Clone<TProjectItemStateColl>(current.ItemStateColl);
                    }
                }
                return default(TProjectItemStateColl);
            }
            finally
            {
                Monitor.Exit(temp1);
            }
        }

        /// <summary>
        /// Reads the three pool counters without taking syncRoot.
        /// </summary>
        public TaskSchedulePoolState GetPoolState()
        {
            return new TaskSchedulePoolState { 
                ArrayCount = this.taskPool.QueueCount,
                MaxLimit = this.taskPool.MaxLimit,
                RunCount = this.taskPool.RunCount
            };
        }

        /// <summary>
        /// Replaces every item, so per-item flags such as IsSelected come only from
        /// OnLoadTaskListData.
        /// </summary>
        public void ReloadTaskList()
        {
            object temp1 = syncRoot;
            Monitor.Enter(temp1);
            try
            {
                // Clearing first means a duplicate-free list depends entirely on what
                // OnLoadTaskListData returns.
                this.taskList.Clear();
                this.taskList.AddRange(this.OnLoadTaskListData());
            }
            finally
            {
                Monitor.Exit(temp1);
            }
        }

        /// <summary>
        /// Starts a project on user request and reports why it could not; checks run in order:
        /// unused project, expired license, already pooled.
        /// </summary>
        public SyncInvokeResultCode TryStartTask(long projectId)
        {
            // Id 0 is treated as not found without taking the lock.
            if (projectId == 0L)
            {
                return SyncInvokeResultCode.OBJ_NOT_FOUND;
            }
            try
            {
                object temp1 = syncRoot;
                Monitor.Enter(temp1);
                try
                {
                    // Refreshes the pool before checking Contains and IsLimited so those reflect
                    // the current pool.
                    this.taskPool.Refresh(true);
                    foreach (TaskItem current in this.taskList)
                    {
                        if (current.ProjectInfo.Id != projectId)
                        {
                            continue;
                        }
                        if (!current.ProjectInfo.IsUsed)
                        {
                            return SyncInvokeResultCode.OBJ_NOT_FOUND;
                        }
                        if (SyncRuntimeOptions.IsLicenseExpired)
                        {
                            return SyncInvokeResultCode.LICENSE_IS_EXPIRED;
                        }
                        if (this.taskPool.Contains(projectId))
                        {
                            return SyncInvokeResultCode.START_FAIL_IS_ALREADY_IN_SCH;
                        }
                        // IsLimited is read before enqueueing; the job is still enqueued when the
                        // pool is limited, and the caller just gets POOL_WILL_BE_LIMITED instead
                        // of SUCC.
                        bool booleanFlag = this.taskPool.IsLimited;
                        ScheduleJob item = this.CreateJob();
                        item.Initialize(current, StartupType.User, default(TScheduleInfo), default(TScheduleState));
                        // User starts carry no schedule info or state; both are default.
                        this.taskPool.Enqueue(item);
                        return booleanFlag ? SyncInvokeResultCode.POOL_WILL_BE_LIMITED : SyncInvokeResultCode.SUCC;
                    }
                    return SyncInvokeResultCode.OBJ_NOT_FOUND;
                }
                finally
                {
                    Monitor.Exit(temp1);
                }
            }
            catch
            {
                // Any exception, including from CreateJob or Enqueue, is reported as EXCEPTION
                // after the finally block has released the lock.
                return SyncInvokeResultCode.EXCEPTION;
            }
        }

        /// <summary>
        /// Despite its name, it calls taskPool.Stop for the project and returns that call's result;
        /// it does not check IsUsed.
        /// </summary>
        public SyncInvokeResultCode GetStartResult(long projectId)
        {
            try
            {
                object temp1 = syncRoot;
                Monitor.Enter(temp1);
                try
                {
                    this.taskPool.Refresh(true);
                    foreach (TaskItem current in this.taskList)
                    {
                        if (current.ProjectInfo.Id == projectId)
                        {
                            // The first item with a matching id decides the result; the loop exits
                            // here.
                            return this.taskPool.Stop(projectId);
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(temp1);
                }
            }
            catch
            {
                return SyncInvokeResultCode.EXCEPTION;
            }
            // Reached when no item has the id, so an unknown project yields SUCC.
            return SyncInvokeResultCode.SUCC;
        }

        /// <summary>
        /// Drops the project from the list and the pool, optionally saves new project info, then
        /// re-adds whatever FindTaskItem now returns at the front of the list.
        /// </summary>
        public bool RemoveTask(long projectId, DBSyncProjectInfo dbsyncProjectInfo = null)
        {
            object temp1 = syncRoot;
            Monitor.Enter(temp1);
            try
            {
                this.taskPool.Refresh(true);
                bool flag = false;
                TaskItem found = null;
                foreach (TaskItem current in this.taskList)
                {
                    if (current.ProjectInfo.Id == projectId)
                    {
                        found = current;
                        break;
                    }
                }
                if (found != null)
                {
                    // Marked removed before stopping so RunWork, which skips removed projects,
                    // cannot schedule it again.
                    found.ProjectInfo.IsRemoved = true;
                    this.taskPool.Stop(projectId);
                    this.taskList.Remove(found);
                    flag = true;
                }
                if (dbsyncProjectInfo != null)
                {
                    ProgressHub<ProjectInfoMapper>.Instance.Update(dbsyncProjectInfo);
                }
                // Called after the optional Update, so a changed project can come back as a fresh
                // item; returns true whenever an item is re-added, even if none was removed.
                TaskItem item = this.FindTaskItem(projectId);
                if (item != null)
                {
                    // Inserted at index 0, so RunWork visits it first on its next pass.
                    this.taskList.Insert(0, item);
                    return true;
                }
                return flag;
            }
            finally
            {
                Monitor.Exit(temp1);
            }
        }

        /// <summary>
        /// Takes the lock so the check does not overlap a RunWork pass or a start.
        /// </summary>
        public bool IsTaskInPool(long projectId)
        {
            object temp1 = syncRoot;
            Monitor.Enter(temp1);
            try
            {
                return this.taskPool.Contains(projectId);
            }
            finally
            {
                Monitor.Exit(temp1);
            }
        }

        /// <summary>
        /// One scheduling pass, meant to be called repeatedly; it does nothing until
        /// LoadMonitorTask has set isRunning, or while the license is expired.
        /// </summary>
        public virtual void RunWork()
        {
            // Checked before locking, so a pass that starts just before StopAllRunning clears the
            // flag still runs.
            if (!this.isRunning)
            {
                return;
            }
            // An expired license skips the whole pass, including the pool refresh and restart-plan
            // check.
            if (!SyncRuntimeOptions.IsLicenseExpired)
            {
                object temp1 = syncRoot;
                Monitor.Enter(temp1);
                try
                {
                    foreach (TaskItem class2 in this.taskList)
                    {
                        if (class2.IsSelected && !class2.ProjectInfo.IsRemoved)
                        {
                            TScheduleInfo key = this.FindDueSchedule(class2.ScheduleMap);
                            if (key != null)
                            {
                                // SUCC is only a starting value; every branch below overwrites it
                                // with the outcome that is stored for GetScheduleStates.
                                class2.ScheduleMap[key].InvokeResult = SyncInvokeResultCode.SUCC;
                                // A project already running gets no new job; the pool is consulted
                                // only when it is not running.
                                if (class2.ProjectState.State != SyncState.IsRun)
                                {
                                    // Queued but not yet running also counts as already scheduled.
                                    if (this.taskPool.Contains(class2.ProjectInfo.Id))
                                    {
                                        class2.ScheduleMap[key].InvokeResult = SyncInvokeResultCode.START_FAIL_IS_ALREADY_IN_SCH;
                                        this.NotifyResult(SyncInvokeResultCode.START_FAIL_IS_ALREADY_IN_SCH, class2.ProjectInfo.Id);
                                    }
                                    else if (this.taskPool.IsLimited)
                                    {
                                        // When the pool is at its limit the due schedule is
                                        // reported as failed and no job is queued.
                                        class2.ScheduleMap[key].InvokeResult = SyncInvokeResultCode.START_FAIL_POOL_IS_LIMITED;
                                        this.NotifyResult(SyncInvokeResultCode.START_FAIL_POOL_IS_LIMITED, class2.ProjectInfo.Id);
                                    }
                                    else
                                    {
                                        // The job keeps references to both the schedule info and
                                        // its state so the run can be tied back to this schedule.
                                        class2.ScheduleMap[key].InvokeResult = SyncInvokeResultCode.IS_STARTED;
                                        ScheduleJob item = this.CreateJob();
                                        item.Initialize(class2, StartupType.System, key, class2.ScheduleMap[key]);
                                        this.taskPool.Enqueue(item);
                                    }
                                }
                                else
                                {
                                    // The project is running, so this due schedule is reported as
                                    // a conflict.
                                    class2.ScheduleMap[key].InvokeResult = SyncInvokeResultCode.START_FAIL_IS_ALREADY_IN_SCH;
                                    this.NotifyResult(SyncInvokeResultCode.START_FAIL_IS_ALREADY_IN_SCH, class2.ProjectInfo.Id);
                                    // For automatic schedules the next time is pushed
                                    // AutorunInterval seconds ahead, so the conflict is not
                                    // reported on every pass.
                                    if (key.IsAutom)
                                    {
                                        TaskScheduleRunner<TProjectInfo, TProjectInfoColl, TProjectState, TProjectStateColl, TProjectItemState, TProjectItemStateColl, TScheduleInfo, TScheduleInfoColl, TScheduleState, TScheduleStateColl, TInstance>.PostponeNextTime(key);
                                    }
                                }
                            }
                        }
                    }
                    // Refresh(false) after queueing; the other callers pass true.
                    this.taskPool.Refresh(false);
                    this.CheckRestartPlan();
                }
                finally
                {
                    Monitor.Exit(temp1);
                }
            }
        }

        /// <summary>
        /// Runs only when a restart plan is loaded and TaskScheduleHelper.IsDue reports it due for
        /// syncTimerInterval.
        /// </summary>
        private void CheckRestartPlan()
        {
            if ((this.monitorTask != null) && TaskScheduleHelper.IsDue(this.monitorTask, this.syncTimerInterval))
            {
                try
                {
                    LogFormatter<LogEntry>.Write(LogEntryFactory.Create(LogType.Info, SystemLogID.SERVICE_PLAN_RESTART, 1L, null));
                    // Logs the restart first, then launches the utility next to the application's
                    // startup path; failures of either step are swallowed.
                    ProcessRunner.Start(Path.Combine(AppEnvironment.StartupPath, "ServerUtility.exe"), "EMPTY /restart", false);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Must run before RunWork does any work, because it sets isRunning.
        /// </summary>
        public void LoadMonitorTask()
        {
            // Set before loading, so the runner is enabled even when no restart plan is found.
            this.isRunning = true;
            TaskScheduleObject item = RestartPlanStore.Load();
            // A plan that is missing or not marked IsUsed leaves monitorTask null, which disables
            // CheckRestartPlan.
            if ((item != null) && item.IsUsed)
            {
                this.monitorTask = item;
            }
            else
            {
                this.monitorTask = null;
            }
        }

        /// <summary>
        /// Disables further RunWork passes and stops the running projects, all under the lock.
        /// </summary>
        public void StopAllRunning()
        {
            object temp1 = syncRoot;
            Monitor.Enter(temp1);
            try
            {
                // Cleared inside the lock, so any RunWork pass that already holds the lock
                // finishes before this takes effect.
                this.isRunning = false;
                using (List<TaskItem>.Enumerator enumerator = this.taskList.GetEnumerator())
                {
                    TaskItem current;
                    while (enumerator.MoveNext())
                    {
                        current = enumerator.Current;
                        // Only items whose project state is IsRun are stopped.
                        if (current.ProjectState.State == SyncState.IsRun)
                        {
                            this.taskPool.Stop(current.ProjectInfo.Id);
                        }
                    }
                }
                // Refresh(false) after stopping, the same mode RunWork uses after a pass.
                this.taskPool.Refresh(false);
            }
            finally
            {
                Monitor.Exit(temp1);
            }
        }

        /// <summary>
        /// Returns the first due schedule in dictionary enumeration order, or null; at most one
        /// schedule per project is started per pass.
        /// </summary>
        private TScheduleInfo FindDueSchedule(Dictionary<TScheduleInfo, TScheduleState> scheduleMap)
        {
            using (Dictionary<TScheduleInfo, TScheduleState>.Enumerator enumerator = scheduleMap.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<TScheduleInfo, TScheduleState> pair = enumerator.Current;
                    // Automatic schedules are driven by NextTime; others by
                    // TaskScheduleHelper.IsDue.
                    if (pair.Key.IsAutom)
                    {
                        DateTime? nextTime = pair.Key.NextTime;
                        // A set NextTime other than MinValue is checked against the 720-minute
                        // test; an unset or MinValue one is postponed below instead.
                        if (nextTime.HasValue && (nextTime.Value != DateTime.MinValue))
                        {
                            // If IsMinutesLater(next, 720) does not hold, the schedule is skipped
                            // this pass.
                            if (!TaskScheduleHelper.IsMinutesLater(nextTime.Value, 720))
                            {
                                continue;
                            }
                            // The stored NextTime is moved back by one day, 24 hours, before the
                            // schedule is returned.
                            pair.Key.NextTime = new DateTime?(pair.Key.NextTime.Value.AddDays(-1.0));
                            return pair.Key;
                        }
                        // Gives the schedule a NextTime of now plus AutorunInterval seconds; it is
                        // not returned on this pass.
                        TaskScheduleRunner<TProjectInfo, TProjectInfoColl, TProjectState, TProjectStateColl, TProjectItemState, TProjectItemStateColl, TScheduleInfo, TScheduleInfoColl, TScheduleState, TScheduleStateColl, TInstance>.PostponeNextTime(pair.Key);
                        continue;
                    }
                    // Interval schedules use syncTimerInterval, the same value used for the
                    // restart plan.
                    if (TaskScheduleHelper.IsDue(pair.Key, this.syncTimerInterval))
                    {
                        return pair.Key;
                    }
                }
            }
            // Null, since TScheduleInfo is constrained to a class; RunWork then leaves the item
            // alone.
            return default(TScheduleInfo);
        }

        /// <summary>
        /// Returns a new pool job; both start paths call Initialize on it before enqueueing.
        /// </summary>
        internal abstract ScheduleJob CreateJob();
        /// <summary>
        /// Looks up the item for a project id after RemoveTask has dropped the old one; a non-null
        /// result is re-added to the list.
        /// </summary>
        internal abstract TaskItem FindTaskItem(long projectId);
        /// <summary>
        /// Called by RunWork for each due schedule that could not be started, with the reason code.
        /// </summary>
        internal abstract void NotifyResult(SyncInvokeResultCode resultCode, long projectId);

        /// <summary>
        /// One project's entry in the runner: its info, overall state, per-item states and
        /// schedules; RunWork only considers items that are selected and not removed.
        /// </summary>
        public class TaskItem
        {
            private bool isSelected;
            private TProjectInfo projectInfo;
            private TProjectState projectState;
            private TProjectItemStateColl itemStateColl;
            /// <summary>
            /// Maps each schedule definition to its state; GetScheduleStates tolerates a null or
            /// empty map.
            /// </summary>
            private Dictionary<TScheduleInfo, TScheduleState> scheduleMap;

            public bool IsSelected
            {
                get
                {
                    return this.isSelected;
                }
                set
                {
                    this.isSelected = value;
                }
            }

            public TProjectInfo ProjectInfo
            {
                get
                {
                    return this.projectInfo;
                }
                set
                {
                    this.projectInfo = value;
                }
            }

            public TProjectState ProjectState
            {
                get
                {
                    return this.projectState;
                }
                set
                {
                    this.projectState = value;
                }
            }

            public TProjectItemStateColl ItemStateColl
            {
                get
                {
                    return this.itemStateColl;
                }
                set
                {
                    this.itemStateColl = value;
                }
            }

            public Dictionary<TScheduleInfo, TScheduleState> ScheduleMap
            {
                get
                {
                    return this.scheduleMap;
                }
                set
                {
                    this.scheduleMap = value;
                }
            }
        }

        internal partial class ScheduleJob : PoolTask
        {
            /// <summary>
            /// StartupType.User for TryStartTask, StartupType.System for RunWork.
            /// </summary>
            private StartupType trigger;
            private TaskScheduleRunner<TProjectInfo, TProjectInfoColl, TProjectState, TProjectStateColl, TProjectItemState, TProjectItemStateColl, TScheduleInfo, TScheduleInfoColl, TScheduleState, TScheduleStateColl, TInstance>.TaskItem taskItem;
            private TScheduleInfo scheduleInfo;
            private TScheduleState scheduleState;

            public StartupType Trigger
            {
                get
                {
                    return this.trigger;
                }
                set
                {
                    this.trigger = value;
                }
            }

            public TaskScheduleRunner<TProjectInfo, TProjectInfoColl, TProjectState, TProjectStateColl, TProjectItemState, TProjectItemStateColl, TScheduleInfo, TScheduleInfoColl, TScheduleState, TScheduleStateColl, TInstance>.TaskItem Item
            {
                get
                {
                    return this.taskItem;
                }
                set
                {
                    this.taskItem = value;
                }
            }

            public TScheduleInfo ScheduleInfo
            {
                get
                {
                    return this.scheduleInfo;
                }
                set
                {
                    this.scheduleInfo = value;
                }
            }

            public TScheduleState ScheduleState
            {
                get
                {
                    return this.scheduleState;
                }
                set
                {
                    this.scheduleState = value;
                }
            }

            /// <summary>
            /// Binds a new job to a task item; for user starts info and state are default, for
            /// system starts they are the due schedule and its state.
            /// </summary>
            public void Initialize(TaskScheduleRunner<TProjectInfo, TProjectInfoColl, TProjectState, TProjectStateColl, TProjectItemState, TProjectItemStateColl, TScheduleInfo, TScheduleInfoColl, TScheduleState, TScheduleStateColl, TInstance>.TaskItem item, StartupType startupType, TScheduleInfo info, TScheduleState state)
            {
                // The pool task id is the project id, the same value passed to taskPool.Contains
                // and Stop.
                base.TaskId = item.ProjectInfo.Id;
                this.Item = item;
                this.Trigger = startupType;
                this.ScheduleState = state;
                this.ScheduleInfo = info;
                // Statistics are cleared before the item states are reset, so a job reused for a
                // new run starts with empty counts.
                this.ClearStatInfo();
                // Every item state is set to IsWait; ItemStateColl must be non-null for this loop.
                foreach (TProjectItemState state2 in this.Item.ItemStateColl.Items)
                {
                    state2.State = SyncState.IsWait;
                }
            }
        }
    }
}
