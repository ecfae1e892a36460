/*
 * Turns a database-sync log entry's event id into display text. Thirteen DBSyncLogID values each
 * return the resDBSyncLogEventID string of the same name. Every other id falls back to
 * CommResult's default message.
 */
using TorlaLia.CommLibrary.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.ExecLib.LogService.Resource;

namespace LogMessageMapping
{
	internal static class DbSyncLogMessageResolver
	{
		internal static string GetMessage(LogInfo logInfo)
		{
			// The cast does not check the value: an int with no DBSyncLogID member still reaches
			// the switch and drops to the fallback below.
			DBSyncLogID dbSyncLogID = (DBSyncLogID)logInfo.EventID;
			switch (dbSyncLogID)
			{
			case DBSyncLogID.SYNC_GLOBAL_STATE_MESSAGE:
				return resDBSyncLogEventID.SYNC_GLOBAL_STATE_MESSAGE;
			case DBSyncLogID.SYNC_STARTED_TASKSCHEDULE:
				return resDBSyncLogEventID.SYNC_STARTED_TASKSCHEDULE;
			case DBSyncLogID.SYNC_STARTED_REALSCHEDULE:
				return resDBSyncLogEventID.SYNC_STARTED_REALSCHEDULE;
			case DBSyncLogID.SYNC_STARTED_MANUAL:
				return resDBSyncLogEventID.SYNC_STARTED_MANUAL;
			case DBSyncLogID.SYNC_STOPED_FAIL:
				return resDBSyncLogEventID.SYNC_STOPED_FAIL;
			case DBSyncLogID.SYNC_STOPED_EXCEPTION:
				return resDBSyncLogEventID.SYNC_STOPED_EXCEPTION;
			case DBSyncLogID.SYNC_ABORTED:
				return resDBSyncLogEventID.SYNC_ABORTED;
			case DBSyncLogID.SYNC_STOPED_SUCC_TASKSCHEDULE:
				return resDBSyncLogEventID.SYNC_STOPED_SUCC_TASKSCHEDULE;
			case DBSyncLogID.SYNC_STOPED_SUCC_REALSCHEDULE:
				return resDBSyncLogEventID.SYNC_STOPED_SUCC_REALSCHEDULE;
			case DBSyncLogID.SYNC_STOPED_SUCC_MANUAL:
				return resDBSyncLogEventID.SYNC_STOPED_SUCC_MANUAL;
			case DBSyncLogID.START_FAIL_POOL_IS_LIMITED:
				return resDBSyncLogEventID.START_FAIL_POOL_IS_LIMITED;
			case DBSyncLogID.START_FAIL_IS_ALREADY_IN_SCH:
				return resDBSyncLogEventID.START_FAIL_IS_ALREADY_IN_SCH;
			case DBSyncLogID.SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR:
				return resDBSyncLogEventID.SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR;
			}
			// The fallback gets the raw id and an empty argument array. Neither this path nor the
			// resource strings above fill in the entry's Datas.
			return CommResult<int>.ParseDefMessage(logInfo.EventID, new string[0]);
		}
	}
}
