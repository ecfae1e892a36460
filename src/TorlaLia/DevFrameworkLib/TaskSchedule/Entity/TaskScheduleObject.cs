using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using App.Levels;
using TorlaLia.CommLibrary.Entity;

namespace TorlaLia.DevFrameworkLib.TaskSchedule.Entity
{
    /// <summary>
    /// 计划任务的执行方式
    /// </summary>
    public enum TaskScheduleCheckType
    {
        Once = 0,
        Daily = 1,
        Weekly = 2,
    }

    /// <summary>
    /// 计划任务: when a task is due (once at RunTime, daily at RunTime's time of day, or weekly on Weekdays at
    /// that time) and the next time it will be.
    /// </summary>
    [Serializable]
    public class TaskScheduleObject : BaseObject
    {
        private bool _isUsed = true;
        private bool _isAutom;
        private bool _isExpired;
        private TaskScheduleCheckType _checkType;
        private DateTime _runTime;
        private List<Weekday> _weekdays = new List<Weekday>();
        private DateTime? _nextTime;

        public bool IsUsed { get { return _isUsed; } set { _isUsed = value; } }

        /// <summary>
        /// Automatic: started by the timer once NextTime is reached, then again AutorunInterval seconds after
        /// each run (false: started at the planned times).
        /// </summary>
        public bool IsAutom { get { return _isAutom; } set { _isAutom = value; } }

        public bool IsExpired { get { return _isExpired; } set { _isExpired = value; } }
        public TaskScheduleCheckType CheckType { get { return _checkType; } set { _checkType = value; } }
        public DateTime RunTime { get { return _runTime; } set { _runTime = value; } }
        public List<Weekday> Weekdays { get { return _weekdays; } set { _weekdays = value; } }
        public DateTime? NextTime { get { return _nextTime; } set { _nextTime = value; } }
    }
}
