/*
 * Holds run statistics for a whole sync project and for each of its items, on top of
 * BaseSyncProjectState, plus list types for both. Each ClearStatInfo resets the base data first
 * and then zeroes its own counters. Item states are tied to their item through OwnerID, which
 * FindByOwnerID searches on, and PlainClone copies the list but not the states in it.
 */
using System;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.Entity;

namespace TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity
{
    /// <summary>
    /// 同步项目运行状态
    /// </summary>
    [Serializable]
    public class DBSyncProjectState : BaseSyncProjectState
    {
        /// <summary>
        /// Running totals for the project, zeroed by ClearStatInfo.
        /// </summary>
        private long _totalTransedCount;
        private long _totalFailCount;

        public long TotalTransedCount { get { return _totalTransedCount; } set { _totalTransedCount = value; } }
        public long TotalFailCount { get { return _totalFailCount; } set { _totalFailCount = value; } }

        public override void ClearStatInfo()
        {
            base.ClearStatInfo();
            _totalTransedCount = 0;
            _totalFailCount = 0;
        }
    }

    [Serializable]
    public class DBSyncProjectStateColl : BaseIdeList<DBSyncProjectState>
    {
    }

    /// <summary>
    /// 同步对象运行状态; OwnerID is the UID of its DBSyncProjectItem.
    /// </summary>
    [Serializable]
    public class DBSyncProjectItemState : BaseSyncProjectState
    {
        /// <summary>
        /// Not a statistic, so ClearStatInfo keeps it.
        /// </summary>
        private long _ownerID;
        private long _addCount;
        private long _deleteCount;
        private long _failCount;
        private long _cleanCount;
        private long _sourceTotalCount;
        private long _destTotalCount;
        private int _eValueCount;

        public long OwnerID { get { return _ownerID; } set { _ownerID = value; } }
        public long AddCount { get { return _addCount; } set { _addCount = value; } }
        public long DeleteCount { get { return _deleteCount; } set { _deleteCount = value; } }
        public long FailCount { get { return _failCount; } set { _failCount = value; } }
        public long CleanCount { get { return _cleanCount; } set { _cleanCount = value; } }
        public long SourceTotalCount { get { return _sourceTotalCount; } set { _sourceTotalCount = value; } }
        public long DestTotalCount { get { return _destTotalCount; } set { _destTotalCount = value; } }
        public int EValueCount { get { return _eValueCount; } set { _eValueCount = value; } }

        public override void ClearStatInfo()
        {
            base.ClearStatInfo();
            // OwnerID is left alone, so a cleared state still belongs to its item and
            // FindByOwnerID still finds it.
            _addCount = _deleteCount = _failCount = _cleanCount = _sourceTotalCount = _destTotalCount = 0;
            _eValueCount = 0;
        }

        /// <summary>
        /// The run's duration in whole seconds.
        /// </summary>
        public long ComputePersistTime()
        {
            // The clock is read once, so a missing start and a missing stop get the same instant
            // and give 0. With StartTime 10:00:00, no StopTime and the clock at 10:01:30.7, the
            // result is 90, because the cast drops the fraction.
            DateTime now = DateTime.Now;
            return (long)((this.StopTime ?? now) - (this.StartTime ?? now)).TotalSeconds;
        }
    }

    [Serializable]
    public class DBSyncProjectItemStateColl : BaseIdeList<DBSyncProjectItemState>
    {
        /// <summary>
        /// A new collection with a new list holding the same state objects.
        /// </summary>
        public object PlainClone()
        {
            DBSyncProjectItemStateColl coll = new DBSyncProjectItemStateColl();
            coll.IDENTITY = this.IDENTITY;
            // States are added by reference. Adding or removing in the copy leaves this list
            // unchanged, but a change to a state shows in both.
            coll.Items.AddRange(this.Items);
            return coll;
        }

        public DBSyncProjectItemState FindByOwnerID(long ownerId)
        {
            // Linear search that returns the first state whose OwnerID matches.
            return this.Items.Find(item => item.OwnerID == ownerId);
        }
    }
}
