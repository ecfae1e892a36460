using System;
using System.Xml.Serialization;
using TorlaLia.CommLibrary.Entity;

namespace TorlaLia.SyncNavigator.CommLib.SyncService.Entity
{
    /// <summary>
    /// 同步项目基础信息
    /// </summary>
    [Serializable]
    public abstract class BaseSyncProjectInfo : BaseObject
    {
        private string _name;
        private bool _isUsed = true;
        [NonSerialized]
        private bool _isRemoved;

        [XmlIgnore]
        public long Id { get { return this.Revision; } set { this.Revision = value; } }

        public string Name { get { return _name; } set { _name = value; } }

        public bool IsUsed { get { return _isUsed; } set { _isUsed = value; } }

        /// <summary>
        /// Set when the project left the scheduler's list; never stored.
        /// </summary>
        [XmlIgnore]
        public bool IsRemoved { get { return _isRemoved; } set { _isRemoved = value; } }
    }

    /// <summary>
    /// 同步状态 of a project or of one of its items
    /// </summary>
    public enum SyncState
    {
        IsWait = 0,
        IsRun,
        IsSucc,
        IsErr,
        IsAbort,
    }

    /// <summary>
    /// 同步项目(或同步对象)运行状态
    /// </summary>
    [Serializable]
    public abstract class BaseSyncProjectState : BaseObject
    {
        private SyncState _state;
        private string _caption;
        private DateTime? _startTime;
        private DateTime? _stopTime;
        private float _transedProgress;
        private int _messageCode;
        private string[] _messageArgs;

        public SyncState State { get { return _state; } set { _state = value; } }
        public string Caption { get { return _caption; } set { _caption = value; } }
        public DateTime? StartTime { get { return _startTime; } set { _startTime = value; } }
        public DateTime? StopTime { get { return _stopTime; } set { _stopTime = value; } }

        /// <summary>
        /// 0 to 1.
        /// </summary>
        public float TransedProgress { get { return _transedProgress; } set { _transedProgress = value; } }

        /// <summary>
        /// A DBSyncProjectStateMessageCode value and the arguments of its text.
        /// </summary>
        public int MessageCode { get { return _messageCode; } set { _messageCode = value; } }
        public string[] MessageArgs { get { return _messageArgs; } set { _messageArgs = value; } }

        /// <summary>
        /// Resets the statistics, the progress, the message and StopTime; State is left to the caller.
        /// </summary>
        public virtual void ClearStatInfo()
        {
            _stopTime = null;
            _transedProgress = 0;
            _messageCode = 0;
            _messageArgs = null;
        }
    }
}
