/*
 * Shared schedule types for sync projects. They cover a plan that points at a project by UID, its
 * run state with a per-day run counter, startup and invocation codes, a result object, and a
 * snapshot of the task pool's counts. The state repeats the plan's CheckType, IsAutom, IsExpired,
 * IsUsed and NextTime, and adds PrevTime, the project name, today's count and the last invocation
 * result.
 */
using System;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.DevFrameworkLib.TaskSchedule.Entity;

namespace TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.Entity
{
    /// <summary>
    /// 同步计划; PointID is the UID of the project it starts.
    /// </summary>
    [Serializable]
    public abstract class BaseSyncTaskScheduleInfo : TaskScheduleObject
    {
        private long _pointID;
        private bool _isContinuous;

        public long PointID { get { return _pointID; } set { _pointID = value; } }

        /// <summary>
        /// Runs the project again and again until it is cancelled.
        /// </summary>
        public bool IsContinuous { get { return _isContinuous; } set { _isContinuous = value; } }
    }

    /// <summary>
    /// 同步计划运行状态
    /// </summary>
    [Serializable]
    public abstract class BaseSyncTaskScheduleState : BaseObject
    {
        private TaskScheduleCheckType _checkType;
        private bool _isAutom;
        private bool _isExpired;
        private bool _isUsed;
        private DateTime? _nextTime;
        private DateTime? _prevTime;
        private string _projectName;
        private int _todayCounts;
        /// <summary>
        /// This is the day the counter belongs to. It starts at DateTime's default, so the first
        /// AddTotayCounts call always resets the count before adding.
        /// </summary>
        private DateTime _countedDay;
        private SyncInvokeResultCode _invokeResult;

        public TaskScheduleCheckType CheckType { get { return _checkType; } set { _checkType = value; } }
        public bool IsAutom { get { return _isAutom; } set { _isAutom = value; } }
        public bool IsExpired { get { return _isExpired; } set { _isExpired = value; } }
        public bool IsUsed { get { return _isUsed; } set { _isUsed = value; } }
        public DateTime? NextTime { get { return _nextTime; } set { _nextTime = value; } }
        public DateTime? PrevTime { get { return _prevTime; } set { _prevTime = value; } }
        public string ProjectName { get { return _projectName; } set { _projectName = value; } }
        public int TodayCounts { get { return _todayCounts; } set { _todayCounts = value; } }
        public SyncInvokeResultCode InvokeResult { get { return _invokeResult; } set { _invokeResult = value; } }

        /// <summary>
        /// Counts one more run today; the count starts again on a new day.
        /// </summary>
        public void AddTotayCounts()
        {
            // Comparing with DateTime.Today on each call is what rolls the count over. For
            // example, five runs on one day leave 5, and the first run the next day resets it to 0
            // and ends at 1. If nothing calls this, TodayCounts keeps the earlier day's value.
            if (_countedDay != DateTime.Today)
            {
                _countedDay = DateTime.Today;
                _todayCounts = 0;
            }
            _todayCounts++;
        }
    }

    public enum StartupType
    {
        User,
        System,
    }

    /// <summary>
    /// Codes 0 to 4 repeat the shared result codes, and start and pool codes begin at 40000.
    /// </summary>
    public enum SyncInvokeResultCode
    {
        SUCC = 0,
        FAIL = 1,
        CANCELLED = 2,
        NOT_IMPL = 3,
        EXCEPTION = 4,
        OBJ_NOT_FOUND = 40000,
        START_FAIL_POOL_IS_LIMITED = 40001,
        START_FAIL_IS_ALREADY_IN_SCH = 40002,
        POOL_WILL_BE_LIMITED = 40003,
        IS_STARTED = 40004,
        LICENSE_IS_EXPIRED = 40005,
    }

    /// <summary>
    /// 启动结果
    /// </summary>
    [Serializable]
    public class SyncInvokeResult : CommResult<SyncInvokeResultCode>
    {
        /// <summary>
        /// Formats any code as its enum name plus the comma-joined args; for example, (IS_STARTED,
        /// {"P1"}) gives "IS_STARTED: P1". The instance ParseMessage still comes from CommResult,
        /// which sends codes of 40000 and above to the unknown text.
        /// </summary>
        public static string ParseMessage(SyncInvokeResultCode code, string[] args)
        {
            string text = code.ToString();
            return args == null || args.Length == 0 ? text : text + ": " + string.Join(", ", args);
        }
    }

    /// <summary>
    /// 任务池状态
    /// </summary>
    [Serializable]
    public class TaskSchedulePoolState
    {
        /// <summary>
        /// These are plain counters set by whoever builds the snapshot, and nothing here keeps
        /// RunCount within MaxLimit.
        /// </summary>
        private int _arrayCount;
        private int _maxLimit;
        private int _runCount;

        /// <summary>
        /// Queued tasks.
        /// </summary>
        public int ArrayCount { get { return _arrayCount; } set { _arrayCount = value; } }
        public int MaxLimit { get { return _maxLimit; } set { _maxLimit = value; } }
        public int RunCount { get { return _runCount; } set { _runCount = value; } }
    }
}
