/*
 * Tests for the sync scheduler SyncProjectTask, its schedule arithmetic in TaskScheduleHelper and
 * its TaskPool, followed by real runs against a MySQL server. Each scheduler test writes the
 * project and schedule store files, has the process-wide stores load them and reloads the
 * scheduler's list, so it starts from the lists it wrote. The database tests make a fresh source
 * and target database, queue jobs straight into the scheduler's pool through reflection, wait
 * until the jobs leave the pool, and then check states, copied rows and the DBSyncLog day file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using App.Levels;
using App.Models;
using Configuration;
using MySqlConnector;
using ns31;
using ns35;
using ns36;
using ns73;
using SyncNavigator.ProjectSync;
using TorlaLia.DataConnector.Entity.ConnectionComplex;
using TorlaLia.DevFrameworkLib.TaskSchedule.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.Entity;
using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.SyncDB.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using Xunit;
using static TorlaLia.DevFrameworkLib.TaskSchedule.Entity.TaskScheduleCheckType;
using static TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.Entity.SyncInvokeResultCode;
using static TorlaLia.SyncNavigator.CommLib.SyncService.Entity.SyncState;

namespace SyncService.Tests;

// The scheduler and its stores are process-wide singletons: tests using them share one collection.
[Collection("AppSettings")]
public class SchedulerTests
{
    /// <summary>
    /// Item UIDs are the project id times ten plus the item's 1-based position: project 101 with t1
    /// and t2 gives 1011 and 1012.
    /// </summary>
    private static DBSyncProjectInfo Project(long id, string name, bool used, params string[] tables)
    {
        var project = new DBSyncProjectInfo { Id = id, Name = name, IsUsed = used, TransContent = new DBSyncProjectItemColl() };
        foreach (string table in tables)
            project.TransContent.Add(new DBSyncProjectItem { Int64_0 = id * 10 + project.TransContent.Count + 1, SourceSchema = "db", SourceObjectName = table });
        return project;
    }

    /// <summary>
    /// A daily schedule for the given project, due an hour from now; it is automatic only when
    /// asked.
    /// </summary>
    private static DBSyncTaskScheduleInfo Schedule(long id, long projectId, bool used, bool automatic = false)
    {
        return new DBSyncTaskScheduleInfo { Int64_0 = id, PointID = projectId, IsUsed = used, IsAutom = automatic, CheckType = Daily, RunTime = DateTime.Now.AddHours(1) };
    }

    private static readonly string ProjectFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SYNC_DATA", "SYNC_PROJECT.xml");

    // Writes the two store files, has the stores read them and reloads the scheduler's list.
    internal static SyncProjectTask LoadScheduler(IEnumerable<DBSyncProjectInfo> projects, params DBSyncTaskScheduleInfo[] schedules)
    {
        var projectColl = new DBSyncProjectInfoColl();
        projectColl.Items.AddRange(projects);
        var scheduleColl = new DBSyncTaskScheduleInfoColl();
        scheduleColl.Items.AddRange(schedules);
        Directory.CreateDirectory(Path.GetDirectoryName(ProjectFile));
        // Both collections go through the same loop; the reference check picks the project file
        // for the first and the schedule file for the second.
        foreach (object coll in new object[] { projectColl, scheduleColl })
        {
            using (var stream = File.Create(coll == projectColl ? ProjectFile : Path.Combine(Path.GetDirectoryName(ProjectFile), "SYNC_TASK_SCHEDULE.xml")))
            {
                new XmlSerializer(coll.GetType()).Serialize(stream, coll);
            }
        }
        // The stores must load before ReloadTaskList, which builds the scheduler's list from them.
        Assert.True(ProgressHub<ProjectInfoMapper>.Instance.LoadDataByXMLFile());
        Assert.True(ProgressHub<TaskScheduleRepository>.Instance.LoadDataByXMLFile());
        ProgressHub<SyncProjectTask>.Instance.ReloadTaskList();
        return ProgressHub<SyncProjectTask>.Instance;
    }

    /// <summary>
    /// Alpha has two enabled schedules (1 and 3) and a disabled one; Beta has none; Gamma is unused
    /// but has an enabled schedule; Delta's only schedule is disabled.
    /// </summary>
    private static SyncProjectTask LoadFourProjects()
    {
        return LoadScheduler(
            new[] { Project(101, "Alpha", true, "t1", "t2"), Project(102, "Beta", true), Project(103, "Gamma", false, "t3"), Project(104, "Delta", true, "t4") },
            Schedule(1, 101, true), Schedule(2, 101, false), Schedule(3, 101, true), Schedule(4, 103, true), Schedule(5, 104, false));
    }

    /// <summary>
    /// Polls every 20 ms and fails the test with timed out once the timeout has passed.
    /// </summary>
    internal static void WaitFor(Func<bool> condition, int timeoutMs = 30000)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < timeoutMs, "timed out");
            Thread.Sleep(20);
        }
    }

    [Fact]
    public void ReloadTaskList_ReadsTheStoreFilesAndTryStartTaskStopsAtTheLicence()
    {
        SyncProjectTask task = LoadFourProjects();

        // Only a used project with an enabled schedule is selected.
        Assert.Equal(new[] { true, false, false, false }, new[] { 101, 102, 103, 104 }.Select(id => task.FindTaskItem(id).IsSelected));
        // Only Alpha's enabled schedules 1 and 3 get states, and the names number them by
        // position, so schedule 3 shows as Alpha(2).
        DBSyncTaskScheduleStateColl schedules = task.GetScheduleStates();
        Assert.Equal(new[] { "Alpha(1)", "Alpha(2)" }, schedules.Items.Select(s => s.ProjectName));
        Assert.Equal(new long[] { 1, 3 }, schedules.Items.Select(s => s.Int64_0));
        Assert.True(schedules.Items[0].NextTime > DateTime.Now);

        // Project states cover used projects only: Gamma (103) is unused and has neither a project
        // state nor item states.
        Assert.Equal(new long[] { 101, 102, 104 }, task.GetProjectStates().Items.Select(s => s.Int64_0));
        Assert.Equal("Alpha", task.GetProjectState(101).Caption);
        Assert.Null(task.GetProjectState(103));
        DBSyncProjectItemStateColl items = task.GetProjectItemStates(101);
        // Item captions join schema and object name with a dot, and each item state's OwnerID is
        // the item's UID.
        Assert.Equal(new[] { "db.t1", "db.t2" }, items.Items.Select(i => i.Caption));
        Assert.Equal(new long[] { 1011, 1012 }, items.Items.Select(i => i.OwnerID));
        Assert.Null(task.GetProjectItemStates(103));

        // Start on request: only a used project is found, and the licence check stops it.
        Assert.Equal(new[] { OBJ_NOT_FOUND, OBJ_NOT_FOUND, OBJ_NOT_FOUND, LICENSE_IS_EXPIRED }, new long[] { 0, 999, 103, 101 }.Select(task.TryStartTask).ToArray());
        TaskSchedulePoolState pool = task.GetPoolState();
        // Nothing has started, so the pool is empty; its limit is at least two.
        Assert.True(!task.IsTaskInPool(101) && pool.RunCount == 0 && pool.ArrayCount == 0 && pool.MaxLimit >= 2);
    }

    [Fact]
    public void States_AreCopiesAndRemoveTaskStoresTheChangedProject()
    {
        SyncProjectTask task = LoadFourProjects();

        // Each getter hands out copies, so changing them leaves the scheduler's own states as they
        // were.
        task.GetProjectStates().Items[0].State = IsErr;
        task.GetProjectState(101).Caption = "changed";
        task.GetProjectItemStates(101).Items[0].Caption = "changed";
        task.GetScheduleStates().Items[0].ProjectName = "changed";
        Assert.Equal(IsWait, task.GetProjectStates().Items[0].State);
        Assert.Equal("Alpha", task.GetProjectState(101).Caption);
        Assert.Equal("db.t1", task.GetProjectItemStates(101).Items[0].Caption);
        Assert.Equal("Alpha(1)", task.GetScheduleStates().Items[0].ProjectName);

        // Not in the list: nothing to stop. In the list but not in the pool: the pool knows no such job.
        Assert.Equal(SUCC, task.GetStartResult(999));
        Assert.Equal(OBJ_NOT_FOUND, task.GetStartResult(101));

        ProjectInfoMapper mapper = ProgressHub<ProjectInfoMapper>.Instance;
        DBSyncProjectInfo delta = mapper.Select(104);
        delta.Name = "Delta2";
        // RemoveTask with a project stores the changed project and moves its entry to the front:
        // 104, 101, 102.
        Assert.True(task.RemoveTask(104, delta));
        Assert.Equal(new long[] { 104, 101, 102 }, task.GetProjectStates().Items.Select(s => s.Int64_0));
        Assert.Equal("Delta2", task.GetProjectState(104).Caption);
        // The store finds the project by its new name (104) and no longer by the old one (0), and
        // the rewritten file loads again, with Delta2 in Delta's place.
        Assert.True(mapper.method_27("Delta2") == 104 && mapper.method_27("Delta") == 0 && mapper.LoadDataByXMLFile());
        Assert.Equal(new[] { "Alpha", "Beta", "Gamma", "Delta2" }, mapper.Select().Items.Select(p => p.Name));

        // A new project is stored and put at the front; without a project the item is only read again.
        Assert.True(task.RemoveTask(106, Project(106, "Zeta", true, "t6")));
        // Without a project, item 102 is read again and is also moved to the front.
        Assert.True(task.RemoveTask(102));
        Assert.Equal(new long[] { 102, 106, 104, 101 }, task.GetProjectStates().Items.Select(s => s.Int64_0));
        // An id with no item and no project gives false.
        Assert.False(task.RemoveTask(999));
    }

    /// <summary>
    /// A once, daily or weekly schedule at the given time on the given weekdays, not automatic.
    /// </summary>
    private static TaskScheduleObject At(TaskScheduleCheckType type, DateTime time, params Weekday[] days)
    {
        return new TaskScheduleObject { CheckType = type, RunTime = time, Weekdays = days.ToList(), IsAutom = false };
    }

    [Fact]
    public void ScheduleHelper_DueTimesAndNextTimes()
    {
        // The daily and weekly cases use a long-past date with the time of day of ten seconds ago,
        // so only the time of day and the weekday matter.
        DateTime tenAgo = DateTime.Now.AddSeconds(-10);
        DateTime daily = new DateTime(2001, 1, 1) + tenAgo.TimeOfDay;
        Func<TaskScheduleObject, int, bool> due = TaskScheduleHelper.IsDue;
        Weekday today = (Weekday)tenAgo.DayOfWeek;

        // IsDue's second argument is a window in seconds: a once-time ten seconds ago is due
        // within 30 but not within 5, and one 50 seconds ahead is not due.
        Assert.True(due(At(Once, tenAgo), 30));
        Assert.False(due(At(Once, tenAgo), 5));
        Assert.False(due(At(Once, tenAgo.AddSeconds(60)), 30));
        Assert.True(due(At(Daily, daily), 30));
        // A daily time one minute earlier is 70 seconds past, which is outside the 30-second
        // window.
        Assert.False(due(At(Daily, daily.AddMinutes(-1)), 30));
        Assert.True(due(At(Weekly, daily, today), 30));
        // A weekly schedule is due only on a listed weekday: today's is due, and a list of all the
        // other days is not.
        Assert.False(due(At(Weekly, daily, Enum.GetValues(typeof(Weekday)).Cast<Weekday>().Where(d => d != today).ToArray()), 30));

        // A once-schedule whose time has passed expires and has no next time.
        TaskScheduleObject s = At(Once, tenAgo);
        // smethod_7 sets IsExpired and NextTime: a once-time that has passed expires, gets no next
        // time and is no longer due.
        TaskScheduleHelper.smethod_7(s);
        Assert.True(s.IsExpired && s.NextTime == null && !TaskScheduleHelper.IsDue(s, 30));
        s = At(Once, tenAgo.AddHours(1));
        TaskScheduleHelper.smethod_7(s);
        Assert.True(!s.IsExpired && s.NextTime == tenAgo.AddHours(1));
        s = At(Daily, daily);
        TaskScheduleHelper.smethod_7(s);
        // A daily time ten seconds past gives the same time tomorrow, and a weekly one the same
        // time a week later.
        Assert.Equal(tenAgo.AddDays(1), s.NextTime);
        s = At(Weekly, daily, today);
        TaskScheduleHelper.smethod_7(s);
        Assert.Equal(tenAgo.AddDays(7), s.NextTime);

        // True only for a past time within the given minutes: five minutes ago is within 720,
        // while a future time and one 721 minutes ago are not.
        Assert.True(TaskScheduleHelper.IsMinutesLater(DateTime.Now.AddMinutes(-5), 720));
        Assert.False(TaskScheduleHelper.IsMinutesLater(DateTime.Now.AddMinutes(5), 720));
        Assert.False(TaskScheduleHelper.IsMinutesLater(DateTime.Now.AddMinutes(-721), 720));
    }

    /// <summary>
    /// A pool job that blocks until the test releases it or the pool cancels it, and that records
    /// every state change it is told of.
    /// </summary>
    private class BlockingTask : PoolTask
    {
        public readonly ManualResetEventSlim Release = new ManualResetEventSlim();
        public readonly List<SyncState> States = new List<SyncState>();
        public bool Throw;

        public override bool OnWork()
        {
            // Returns when either handle is set, so cancelling CancellationTokenSource_0 ends the
            // wait just as a release does.
            WaitHandle.WaitAny(new[] { this.Release.WaitHandle, this.CancellationTokenSource_0.Token.WaitHandle });
            // With Throw set, the finished job fails, and the pool records it as IsErr.
            return this.Throw ? throw new InvalidOperationException("job failed") : true;
        }

        protected override void OnStateChanged()
        {
            // States are reported from pool threads, so the list is locked for each add and each
            // snapshot.
            lock (this.States) this.States.Add(this.SyncState_0);
        }

        public SyncState[] Seen()
        {
            lock (this.States) return this.States.ToArray();
        }
    }

    [Fact]
    public void TaskPool_RunsUpToItsLimitQueuesTheRestAndStopsWithoutWaiting()
    {
        var pool = new TaskPool<BlockingTask>();
        int limit = pool.MaxLimit;
        // There are limit + 2 jobs with ids 1 to limit + 2; with a limit of 2, jobs 1 and 2 run
        // while 3 and 4 wait in the queue.
        BlockingTask[] tasks = Enumerable.Range(1, limit + 2).Select(i => new BlockingTask { TaskId = i }).ToArray();
        Array.ForEach(tasks, pool.Enqueue);
        // A running job has reported exactly one state, IsRun.
        WaitFor(() => tasks.Take(limit).All(t => t.Seen().Length == 1));
        Assert.True(pool.RunCount == limit && pool.QueueCount == 2 && pool.IsLimited && pool.Contains(limit + 2));

        // A queued job leaves the queue and never runs; a running one is cancelled.
        Assert.Equal(SUCC, pool.Stop(limit + 2));
        Assert.False(pool.Contains(limit + 2));
        // An id the pool does not hold gives OBJ_NOT_FOUND.
        Assert.Equal(OBJ_NOT_FOUND, pool.Stop(999));
        // Stopping running job 1 ends its wait, and its state goes from IsRun to IsAbort.
        Assert.Equal(SUCC, pool.Stop(1));
        WaitFor(() => tasks[0].Seen().Length == 2);
        Assert.Equal(new[] { IsRun, IsAbort }, tasks[0].Seen());

        // The freed slot starts the queued job without a Refresh.
        WaitFor(() => tasks[limit].Seen().Length == 1);
        // Job 2 fails, job limit + 1 succeeds, and the last job, stopped while queued, has no
        // state at all; at the end the pool is empty and no longer limited.
        tasks[1].Throw = true;
        Array.ForEach(tasks, t => t.Release.Set());
        WaitFor(() => pool.RunCount == 0);
        Assert.Equal(new[] { IsRun, IsErr }, tasks[1].Seen());
        Assert.Equal(new[] { IsRun, IsSucc }, tasks[limit].Seen());
        Assert.Empty(tasks[limit + 1].Seen());
        Assert.False(pool.Contains(1) || pool.IsLimited);
    }

    /// <summary>
    /// Set by WithDatabases for the current test; xUnit creates a new instance for each test.
    /// </summary>
    private string source, dest;
    private long b;

    /// <summary>
    /// The server comes from SYNC_TEST_MYSQL, or from a local default on port 3307 when that is
    /// unset.
    /// </summary>
    private static readonly MySqlConnectionStringBuilder env = new MySqlConnectionStringBuilder(
        Environment.GetEnvironmentVariable("SYNC_TEST_MYSQL") ?? "Server=127.0.0.1;Port=3307;User ID=sync;Password=syncpw");

    /// <summary>
    /// Opens a new connection for each call and returns the first column of the first row; callers
    /// also pass several statements at once.
    /// </summary>
    private static object Sql(string sql)
    {
        using (var connection = new MySqlConnection(env.ConnectionString))
        {
            connection.Open();
            return new MySqlCommand(sql, connection).ExecuteScalar();
        }
    }

    // Project b+n, MySQL to MySQL, copying the tables to tables of the same names.
    private DBSyncProjectInfo DbProject(int n, string password, params string[] tables)
    {
        // Project b + n is named P followed by its id, so the follow-up setting in the run test
        // can refer to it by name.
        DBSyncProjectInfo project = Project(b + n, "P" + (b + n), true, tables);
        Func<string, string, SyncAddress> address = (db, pwd) => new SyncAddress
        {
            SyncerName = "MySQL-SYNCER", ConnAddress = env.Server + ":" + env.Port, DbCatalog = db, ConnUserID = env.UserID,
            ConnUserPwd = pwd, ConnectionComplex = new Connection_MySQL()
        };
        // A given password applies to the source only; the target always uses the configured one.
        project.SourceAddress = address(source, password ?? env.Password);
        project.DestAddress = address(dest, env.Password);
        project.ConfigInfo = new DBSyncConfigInfo();
        // Each item is a whole table with no schema and an empty trans content.
        foreach (DBSyncProjectItem item in project.TransContent)
        {
            item.SourceSchema = null;
            item.SourceObjectType = "TABLE";
            item.TransContent = new DBSyncProjectItemTransContent();
        }
        return project;
    }

    private static T RunnerField<T>(SyncProjectTask task, string name)
    {
        // GetField on SyncProjectTask does not return private fields declared on its base type, so
        // the lookup goes through BaseType.
        return (T)typeof(SyncProjectTask).BaseType.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(task);
    }

    // What TryStartTask and RunWork do behind the licence check: a job from CreateJob(), initialised for the
    // project's item in the scheduler's list (System: with its first schedule), queued in the scheduler's pool.
    internal static void StartJob(SyncProjectTask task, long projectId, StartupType startupType)
    {
        SyncProjectTask.TaskItem item = RunnerField<List<SyncProjectTask.TaskItem>>(task, "taskList").First(i => i.ProjectInfo.Id == projectId);
        SyncProjectTask.ScheduleJob job = task.CreateJob();
        // A user start passes a default pair, so the job gets no schedule; a system start uses the
        // item's first schedule entry.
        var schedule = startupType == StartupType.System ? item.ScheduleMap.First() : default(KeyValuePair<DBSyncTaskScheduleInfo, DBSyncTaskScheduleState>);
        job.Initialize(item, startupType, schedule.Key, schedule.Value);
        // Queuing in the pool directly skips the licence check that TryStartTask applies.
        RunnerField<TaskPool<SyncProjectTask.ScheduleJob>>(task, "taskPool").Enqueue(job);
    }

    private bool Logged(DBSyncLogID eventId, int n)
    {
        // Today's DBSyncLog day file, where each line holds the event id and then the project id,
        // separated by tabs.
        string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG", "DBSyncLog", DateTime.Now.ToString("yyyyMMdd") + ".log");
        return File.ReadAllText(file).Contains("\t" + (int)eventId + "\t" + (b + n) + "\t");
    }

    // A source database with the tables (3 rows each; each project its own: the worker adds its flag column to
    // them) and an empty target database.
    private void WithDatabases(string[] tables, Action test)
    {
        // Twelve hex digits of a new GUID keep the database names apart between runs.
        string suffix = Guid.NewGuid().ToString("N").Substring(0, 12);
        source = "sch_s_" + suffix;
        dest = "sch_d_" + suffix;
        // A multiple of ten from 10 upward, so ids b + 1 to b + 4 lie in one block that another
        // run is unlikely to share.
        b = new Random().Next(1, 100000000) * 10L;
        Sql(string.Format("CREATE DATABASE {0}; CREATE DATABASE {1}; USE {0}; ", source, dest)
            + string.Concat(tables.Select(t => string.Format("CREATE TABLE {0} (id INT PRIMARY KEY, v VARCHAR(20)); INSERT INTO {0} VALUES (1,'x'),(2,'y'),(3,'z');", t))));
        try
        {
            test();
        }
        finally
        {
            // The databases are dropped even when the test fails.
            Sql(string.Format("DROP DATABASE IF EXISTS {0}; DROP DATABASE IF EXISTS {1}", source, dest));
        }
    }

    [Fact]
    public void Run_ScheduleJobsRunTheWorkerAndReportTheirStates()
    {
        WithDatabases(new[] { "a1", "a3", "a4" }, () =>
        {
            // Once project 4 succeeds, it is set to run project 1 by its name as a follow-up.
            DBSyncProjectInfo follow = DbProject(4, null, "a4");
            follow.ConfigInfo.Run_RunOtherProjectWhenSync_Succ = "P" + (b + 1);
            // Project 2 logs in with a wrong password, so it fails before reading a table, and its
            // table a2 is never created. Only project 3 has a schedule, and that schedule is
            // enabled and automatic.
            SyncProjectTask task = LoadScheduler(new[] { DbProject(1, null, "a1"), DbProject(2, "wrong", "a2"), DbProject(3, null, "a3"), follow },
                Schedule(1, b + 3, true, true));

            DateTime before = DateTime.Now;
            StartJob(task, b + 1, StartupType.User);
            StartJob(task, b + 2, StartupType.User);
            StartJob(task, b + 3, StartupType.System);
            StartJob(task, b + 4, StartupType.User);
            Assert.True(task.IsTaskInPool(b + 4));
            // Waits up to two minutes for all four jobs to leave the pool.
            WaitFor(() => Enumerable.Range(1, 4).All(i => !task.IsTaskInPool(b + i)), 120000);

            DBSyncProjectState state = task.GetProjectState(b + 1);
            Assert.Equal(IsSucc, state.State);
            Assert.True(state.StopTime >= before);
            // All three source rows were copied into the target table.
            Assert.Equal(3L, Convert.ToInt64(Sql("SELECT COUNT(*) FROM " + dest + ".a1")));
            Assert.True(Logged(DBSyncLogID.SYNC_STARTED_MANUAL, 1) && Logged(DBSyncLogID.SYNC_STOPED_SUCC_MANUAL, 1));
            Assert.Equal(IsErr, task.GetProjectState(b + 2).State);
            Assert.True(Logged(DBSyncLogID.SYNC_STOPED_FAIL, 2));

            // A system start of an automatic schedule counts the run and re-arms the schedule.
            Assert.Equal(IsSucc, task.GetProjectState(b + 3).State);
            DBSyncTaskScheduleState schedule = task.GetScheduleStates().Items.Single();
            Assert.True(schedule.TodayCounts == 1 && schedule.PrevTime >= before);
            // An automatic schedule's next time is AutorunInterval seconds after its run, so it
            // lies between before and now, each plus that interval.
            Assert.InRange(schedule.NextTime.Value, before.AddSeconds(ServiceConfig.AutorunInterval), DateTime.Now.AddSeconds(ServiceConfig.AutorunInterval));
            Assert.True(Logged(DBSyncLogID.SYNC_STARTED_TASKSCHEDULE, 3) && Logged(DBSyncLogID.SYNC_STOPED_SUCC_TASKSCHEDULE, 3));

            // The follow-up project cannot start (licence), so the run fails with 72002.
            state = task.GetProjectState(b + 4);
            Assert.True(state.State == IsErr && state.MessageCode == 72002);
            // The message arguments carry the name of the follow-up's start result.
            Assert.Equal(new[] { "LICENSE_IS_EXPIRED" }, state.MessageArgs);
            Assert.True(Logged(DBSyncLogID.SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR, 4));
        });
    }

    [Fact]
    public void Stop_AbortsRunningJobsAndTheirUnfinishedItems()
    {
        WithDatabases(new[] { "l1", "c1", "l2", "c2" }, () =>
        {
            DBSyncProjectInfo[] projects = { DbProject(1, null, "l1", "c1"), DbProject(2, null, "l2", "c2") };
            // One thread per job, so each job works through its tables one at a time, starting
            // with the locked one.
            Array.ForEach(projects, p => p.ConfigInfo.Optmize_MaxThreadCount = 1);
            SyncProjectTask task = LoadScheduler(projects);

            using (var locker = new MySqlConnection(env.ConnectionString))
            {
                // Both jobs wait on their locked first table until the lock goes.
                locker.Open();
                // The write locks are held by this separate connection until UNLOCK TABLES below.
                new MySqlCommand(string.Format("LOCK TABLES {0}.l1 WRITE, {0}.l2 WRITE", source), locker).ExecuteNonQuery();
                StartJob(task, b + 1, StartupType.User);
                StartJob(task, b + 2, StartupType.User);
                WaitFor(() => task.GetPoolState().RunCount == 2 && task.GetProjectStates().Items.All(s => s.State == IsRun));
                Thread.Sleep(1500);
                Assert.True(task.IsTaskInPool(b + 1));
                // A job that is running in the pool gives SUCC here, unlike project 101 in the
                // earlier test, which was not in the pool.
                Assert.Equal(SUCC, task.GetStartResult(b + 1));
                // The stop arrives while the jobs are still blocked; unlocking afterwards lets
                // their pending statements return, so the jobs can end as aborted instead of
                // finishing their tables.
                task.StopAllRunning();
                new MySqlCommand("UNLOCK TABLES", locker).ExecuteNonQuery();
            }
            WaitFor(() => !task.IsTaskInPool(b + 1) && !task.IsTaskInPool(b + 2), 120000);

            foreach (int n in new[] { 1, 2 })
            {
                DBSyncProjectState state = task.GetProjectState(b + n);
                Assert.True(state.State == IsAbort && state.StopTime != null && Logged(DBSyncLogID.SYNC_ABORTED, n));
                DBSyncProjectItemState[] aborted = task.GetProjectItemStates(b + n).Items.Where(i => i.State == IsAbort).ToArray();
                // At least one item per project ended aborted, and every aborted item has message
                // code 20010.
                Assert.NotEmpty(aborted);
                Assert.All(aborted, i => Assert.Equal(20010, i.MessageCode));
            }
        });
    }
}
