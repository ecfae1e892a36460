/*
 * Builds the schedulable task list for sync projects and runs each project's sync job.
 * OnLoadTaskListData and FindTaskItem both go through CreateSession, which pairs a project's info
 * with a fresh waiting project state, per-item states and a map from its enabled schedules to new
 * schedule states. ProjectWorker is the job made for each task item: OnWork takes a thread count
 * and a throttle delay from the project's config and drives a DbSyncWorker. ClearStatInfo and
 * OnStateChanged update the same state objects under one lock. NotifyResult writes a log entry for
 * two kinds of start failure.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using TorlaLia.SyncNavigator.CommLib.SyncService.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.Entity;
using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.SyncDB.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;

using App.Models;
using Configuration;
using LogMessageMapping;
using SyncEngine;
using SyncScheduling;
using ns31;
using ns36;
using ns37;
using ns69;
using ns73;

namespace SyncNavigator.ProjectSync
{
    /// <summary>
    /// 1、任务调度器->为无任务的过程,启动同步
    /// 2、任务调度器->为单个任务的过程,启动同步,状态的改变
    /// </summary>
    public sealed class SyncProjectTask : TaskScheduleRunner<DBSyncProjectInfo, DBSyncProjectInfoColl, DBSyncProjectState, DBSyncProjectStateColl, DBSyncProjectItemState, DBSyncProjectItemStateColl, DBSyncTaskScheduleInfo, DBSyncTaskScheduleInfoColl, DBSyncTaskScheduleState, DBSyncTaskScheduleStateColl, SyncProjectTask>
    {
        /// <summary>
        /// A new ProjectWorker is returned on each call, so no job object is reused between runs.
        /// </summary>
        internal override ScheduleJob CreateJob()
        {
            return new ProjectWorker();
        }
        /// <summary>
        /// Builds one TaskItem per project row returned by the mapper, in the mapper's order; an
        /// empty collection gives an empty list.
        /// </summary>
        protected override List<TaskItem> OnLoadTaskListData()
        {
            List<TaskItem> list = new List<TaskItem>();
            // Every project is loaded, used or not. Unused ones get task items with IsSelected false.
            DBSyncProjectInfoColl projectInfos = ProgressHub<ProjectInfoMapper>.Instance.Select();
            TaskItem ci = null;
            foreach (DBSyncProjectInfo item in projectInfos.Items)
            {
                ci = this.CreateSession(item);
                list.Add(ci);
            }
            return list;
        }

        /// <summary>
        /// Looks up one project by ID and builds a fresh TaskItem for it, returning null when the
        /// lookup finds nothing. Because the item is new on each call, its states start again at
        /// IsWait with no start time.
        /// </summary>
        internal override TaskItem FindTaskItem(Int64 projectID)
        {
            DBSyncProjectInfo projInfo = ProgressHub<ProjectInfoMapper>.Instance.Select(projectID);
            if (projInfo != null)
            {
                TaskItem ci = this.CreateSession(projInfo);
                return ci;
            }
            return null;
        }

        /// <summary>
        /// Assembles a TaskItem from the project's info, a new project state, item states and a
        /// schedule map, then sets IsSelected from what it found.
        /// </summary>
        private TaskItem CreateSession(DBSyncProjectInfo projectInfo)
        {
            TaskItem ci = new TaskItem();
            ci.ProjectInfo = projectInfo;
            DBSyncProjectState state = new DBSyncProjectState();
            state.Int64_0 = projectInfo.Int64_0;
            state.Caption = projectInfo.Name;
            state.State = SyncState.IsWait;
            state.StartTime = null;
            ci.ProjectState = state;
            // When TransContent is null, ItemStateColl is left unassigned.
            if (ci.ProjectInfo.TransContent != null)
            {
                DBSyncProjectItemStateColl itemState = new DBSyncProjectItemStateColl();
                DBSyncProjectItemState item;
                foreach (DBSyncProjectItem pitem in ci.ProjectInfo.TransContent)
                {
                    item = new DBSyncProjectItemState();
                    // Item IDs come from pre-incrementing the collection's IDENTITY counter, so
                    // each item takes the counter's next value and IDs follow TransContent order;
                    // OwnerID keeps the link back to the project item.
                    item.Int64_0 = ++itemState.IDENTITY;
                    item.OwnerID = pitem.Int64_0;
                    item.Caption = pitem.ToDisplaySourceName(".");
                    itemState.Items.Add(item);
                }
                ci.ItemStateColl = itemState;
            }
            // Schedules are fetched by project ID even for unused projects, but they only reach
            // the map when hasTask is true.
            DBSyncTaskScheduleInfoColl taskInfos = ProgressHub<TaskScheduleRepository>.Instance.SelectByPointID(projectInfo.Int64_0);
            ci.ScheduleMap = new Dictionary<DBSyncTaskScheduleInfo, DBSyncTaskScheduleState>();
            // hasTask needs all three conditions: for example, a used project with zero schedules,
            // or an unused project with two schedules, both end up unselected with an empty
            // ScheduleMap.
            bool hasTask = projectInfo.IsUsed && taskInfos != null && taskInfos.Items.Count > 0;
            if (hasTask)
            {
                DBSyncTaskScheduleState tss;
                bool hasUsedTask = false;
                int i = 1;
                foreach (DBSyncTaskScheduleInfo item in taskInfos.Items)
                {
                    if (item.IsUsed)
                    {
                        hasUsedTask = true;
                        // The state's fields are copied after this call, so whatever it changes on
                        // the schedule info is what the new state receives.
                        TaskScheduleHelper.smethod_7(item);
                        tss = new DBSyncTaskScheduleState();
                        tss.Int64_0 = item.Int64_0;
                        tss.CheckType = item.CheckType;
                        tss.IsAutom = item.IsAutom;
                        tss.IsExpired = item.IsExpired;
                        tss.IsUsed = item.IsUsed;
                        tss.NextTime = item.NextTime;
                        // The counter advances only for used schedules: for project "A" with
                        // schedules used, unused, used, the names are "A(1)" and "A(2)".
                        tss.ProjectName = projectInfo.Name + "(" + i++.ToString() + ")";
                        tss.TodayCounts = 0;
                        ci.ScheduleMap.Add(item, tss);
                    }
                }
                // When every schedule is disabled the map stays empty, and the project is treated
                // as having no task.
                if (!hasUsedTask)
                {
                    hasTask = false;
                }
            }
            ci.IsSelected = hasTask;
            return ci;
        }

        sealed class ProjectWorker : ScheduleJob
        {
            public override Boolean OnWork()
            {
                // Thread count is 1 when SyncRuntimeOptions.Boolean_1 is set or the project has no
                // ConfigInfo, otherwise Optmize_MaxThreadCount; the check below lifts 0 or -3 to
                // 1.
                Int32 max = SyncRuntimeOptions.Boolean_1 ? 1 : Item.ProjectInfo.ConfigInfo == null ? 1 : Item.ProjectInfo.ConfigInfo.Optmize_MaxThreadCount;
                if (max < 1)
                {
                    max = 1;
                }
                //毫秒
                Int32 downSpeed = 0;
                // The delay stays 0 unless ConfigInfo exists and down-speeding is on; then it is
                // clamped to 10..10000 ms, so 5 becomes 10 and 25000 becomes 10000. A value of 0
                // means no sleeping below.
                if (Item.ProjectInfo.ConfigInfo != null)
                {
                    if (Item.ProjectInfo.ConfigInfo.Other_UseDownspeeding == true)
                    {
                        downSpeed = Item.ProjectInfo.ConfigInfo.Other_UseDownspeedingVAL;
                        if (downSpeed < 10)
                        {
                            downSpeed = 10;
                        }
                        else if (downSpeed > 10000)
                        {
                            downSpeed = 10000;
                        }
                    }
                }

                // The worker gets this job's cancellation source, the retry count from
                // ServiceConfig and the task item's own state objects, so its progress is written
                // into the states other code reads.
                DbSyncWorker worker = new DbSyncWorker(CancellationTokenSource_0, max, ServiceConfig.SyncConnectRetryCount, this.TaskId, Item.ProjectInfo, Item.ProjectState, Item.ItemStateColl, downSpeed);
                Boolean success = false;
                // Continuous mode needs ScheduleInfo set, IsContinuous true and
                // SyncRuntimeOptions.Boolean_1 false. The loop ends only on cancellation, which is
                // checked after each run finishes, so the returned result is that of the last run.
                if (this.ScheduleInfo != null && this.ScheduleInfo.IsContinuous && !(SyncRuntimeOptions.Boolean_1))
                {
                    while (true)
                    {
                        success = worker.RunWithRetry(true);
                        if (CancellationTokenSource_0.IsCancellationRequested)
                            break;
                        if (downSpeed > 0)
                        {
                            // The pause comes after the cancellation check, so a request made
                            // during the pause is seen only once the next RunWithRetry call
                            // returns.
                            System.Threading.Thread.Sleep(downSpeed);
                        }
                    }
                }
                else
                {
                    success = worker.RunWithRetry(false);
                    if (success == true)
                    {
                        // Only a single successful run can chain to another project, and only when
                        // the config names one; the throttle delay is applied first.
                        if (Item.ProjectInfo.ConfigInfo != null && !string.IsNullOrEmpty(Item.ProjectInfo.ConfigInfo.Run_RunOtherProjectWhenSync_Succ))
                        {
                            if (downSpeed > 0)
                            {
                                System.Threading.Thread.Sleep(downSpeed);
                            }
                            // The configured value is turned into a project ID by method_27 and
                            // handed to the shared SyncProjectTask instance's TryStartTask.
                            Int64 projectID = ProgressHub<ProjectInfoMapper>.Instance.method_27(Item.ProjectInfo.ConfigInfo.Run_RunOtherProjectWhenSync_Succ);
                            var result = ProgressHub<SyncProjectTask>.Instance.TryStartTask(projectID);
                            // Any code other than SUCC makes this job report failure even though
                            // its own sync succeeded; message code 72002 and the parsed message go
                            // onto the project state and an error entry is logged.
                            if (result != SyncInvokeResultCode.SUCC)
                            {
                                success = false;
                                string[] messageArgs = new string[] { SyncInvokeResult.ParseMessage(result, (string[])null) };
                                Item.ProjectState.MessageCode = 72002;
                                Item.ProjectState.MessageArgs = messageArgs;
                                string[] logArgs = new string[] { LogFormatter<LogEntryType>.smethod_3(TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity.DBSyncProjectStateMessageCode.SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR) };
                                LogFormatter<LogEntryType>.Write(LogEntryFactory2.Create(LogType.Error, DBSyncLogID.SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR, this.TaskId, logArgs, messageArgs));
                            }
                        }
                    }
                }
                return success;
            }

            /// <summary>
            /// Resets the project state and every item state while holding gclass63_0, the same
            /// lock OnStateChanged takes, so a reset and a state change never interleave.
            /// </summary>
            protected override void ClearStatInfo()
            {
                lock (this.gclass63_0)
                {
                    DBSyncProjectState syncProjState = Item.ProjectState;
                    DBSyncProjectItemStateColl syncProjItemState = Item.ItemStateColl;

                    syncProjState.ClearStatInfo();
                    foreach (DBSyncProjectItemState item in syncProjItemState.Items)
                    {
                        item.ClearStatInfo();
                    }
                }
            }

            /// <summary>
            /// Copies the job's new state onto the project state and, when present, the schedule
            /// state, then logs the transition.
            /// </summary>
            protected override void OnStateChanged()
            {
                lock (this.gclass63_0)
                {
                    DBSyncProjectState syncProjState = Item.ProjectState;
                    DBSyncProjectItemStateColl projItemStateColl = Item.ItemStateColl;

                    syncProjState.State = this.SyncState_0;
                    // When SyncStateHelper.smethod_1 returns true for the new state, the stop time
                    // is stamped here and the schedule's previous time further down.
                    if (SyncStateHelper.smethod_1(this.SyncState_0))
                    {
                        syncProjState.StopTime = DateTime.Now;
                    }
                    // On abort only items still waiting or running are marked IsAbort with message
                    // code 20010; items that already finished keep their state.
                    if (syncProjState.State == SyncState.IsAbort)
                    {
                        foreach (DBSyncProjectItemState item in projItemStateColl.Items)
                        {
                            if (item.State == SyncState.IsWait || item.State == SyncState.IsRun)
                            {
                                item.State = SyncState.IsAbort;
                                item.MessageCode = 20010;
                            }
                        }
                    }
                    if (this.ScheduleState != null)
                    {
                        // Each change to IsRun adds one to the schedule's count for today.
                        if (this.SyncState_0 == SyncState.IsRun)
                        {
                            this.ScheduleState.AddTotayCounts();
                        }
                        if (SyncStateHelper.smethod_1(this.SyncState_0))
                        {
                            this.ScheduleState.PrevTime = DateTime.Now;

                            // Only system-triggered runs of automatic schedules push the next time
                            // forward; user-started runs leave it as it was.
                            if (this.Trigger == StartupType.System)
                            {
                                if (this.ScheduleInfo != null && this.ScheduleInfo.IsAutom == true)
                                {
                                    PostponeNextTime(this.ScheduleInfo);
                                }
                            }
                        }
                    }
                    // Only these four states write a log entry. A User trigger picks the manual
                    // log ID, and any other trigger picks the task-schedule ID.
                    switch (this.SyncState_0)
                    {
                        case SyncState.IsSucc:
                            LogFormatter<LogEntryType>.Write(LogEntryFactory2.Create((this.Trigger == StartupType.User ? DBSyncLogID.SYNC_STOPED_SUCC_MANUAL : DBSyncLogID.SYNC_STOPED_SUCC_TASKSCHEDULE), this.TaskId));
                            break;
                        case SyncState.IsRun:
                            LogFormatter<LogEntryType>.Write(LogEntryFactory2.Create((this.Trigger == StartupType.User ? DBSyncLogID.SYNC_STARTED_MANUAL : DBSyncLogID.SYNC_STARTED_TASKSCHEDULE), this.TaskId));
                            break;
                        case SyncState.IsErr:
                            LogFormatter<LogEntryType>.Write(LogEntryFactory2.Create(LogType.Error, DBSyncLogID.SYNC_STOPED_FAIL, this.TaskId, null, null));
                            break;
                        case SyncState.IsAbort:
                            LogFormatter<LogEntryType>.Write(LogEntryFactory2.Create(LogType.Alert, DBSyncLogID.SYNC_ABORTED, this.TaskId, null, null));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only pool-limited and already-scheduled codes are logged, each with its matching ID;
        /// SUCC and every other code return without writing anything, so the initial logId is never
        /// used.
        /// </summary>
        internal override void NotifyResult(SyncInvokeResultCode resultCode, Int64 projectID)
        {
            DBSyncLogID logId = DBSyncLogID.SYNC_STOPED_SUCC_TASKSCHEDULE;
            switch (resultCode)
            {
                case SyncInvokeResultCode.START_FAIL_POOL_IS_LIMITED:
                    logId = DBSyncLogID.START_FAIL_POOL_IS_LIMITED;
                    break;
                case SyncInvokeResultCode.START_FAIL_IS_ALREADY_IN_SCH:
                    logId = DBSyncLogID.START_FAIL_IS_ALREADY_IN_SCH;
                    break;
                case SyncInvokeResultCode.SUCC:
                default:
                    return;
            }
            LogFormatter<LogEntryType>.Write(LogEntryFactory2.Create(logId, projectID));
        }
    }
}
