/*
 * Database-sync versions of the schedule plan and state, each with a UID-issuing collection. Only
 * the plan collection gets a fixed XML root name.
 */
using System;
using System.Xml.Serialization;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.Entity;

namespace TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.SyncDB.Entity
{
    [Serializable]
    public class DBSyncTaskScheduleInfo : BaseSyncTaskScheduleInfo
    {
    }

    /// <summary>
    /// XmlSerializer writes and reads this list under the root element DBSyncTaskScheduleInfoColl.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "DBSyncTaskScheduleInfoColl")]
    public class DBSyncTaskScheduleInfoColl : BaseIdeList<DBSyncTaskScheduleInfo>
    {
    }

    [Serializable]
    public class DBSyncTaskScheduleState : BaseSyncTaskScheduleState
    {
    }

    [Serializable]
    public class DBSyncTaskScheduleStateColl : BaseIdeList<DBSyncTaskScheduleState>
    {
    }
}
