/*
 * Log event codes for database sync runs. The obsolete results and EXCEPTION take 0 to 4, run
 * events use the 10000 range, and start refusals use 40000.
 */
using System;

namespace TorlaLia.SyncNavigator.CommLib.LogService.Entity
{
    public enum DBSyncLogID
    {
        [Obsolete()]
        SUCC,
        [Obsolete()]
        FAIL,
        [Obsolete()]
        CANCELLED,
        [Obsolete()]
        NOT_IMPL,
        EXCEPTION,

        SYNC_GLOBAL_STATE_MESSAGE = 10000,
        SYNC_STARTED_TASKSCHEDULE = 10001,
        SYNC_STARTED_REALSCHEDULE = 10002,
        SYNC_STARTED_MANUAL = 10003,
        SYNC_STOPED_FAIL = 10012,
        SYNC_STOPED_EXCEPTION = 10013,
        SYNC_ABORTED = 10016,
        /// <summary>
        /// Each success code is its start code plus 20, one per trigger; for example, manual start
        /// 10003 maps to 10023.
        /// </summary>
        SYNC_STOPED_SUCC_TASKSCHEDULE = 10021,
        SYNC_STOPED_SUCC_REALSCHEDULE = 10022,
        SYNC_STOPED_SUCC_MANUAL = 10023,

        START_FAIL_POOL_IS_LIMITED = 40001,
        START_FAIL_IS_ALREADY_IN_SCH = 40002,

        SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR = 72002,
    }
}
