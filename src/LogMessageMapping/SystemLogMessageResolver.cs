/*
 * Translates a system log entry's numeric EventID into a message template taken from resource
 * strings. The ID is first narrowed by range (up to 10022, 10023–10401, 10402–20113, above 20113)
 * and then matched by a switch per range. Any ID that no case names falls through to a generic
 * default message built by CommResult<int>.ParseDefMessage.
 */
using TorlaLia.CommLibrary.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.ExecLib.LogService.Resource;

namespace LogMessageMapping
{
	internal static class SystemLogMessageResolver
	{
		internal static string GetMessage(LogInfo logInfo)
		{
			// The cast does not check the value. An EventID that is not a defined SystemLogID is
			// still accepted and just misses every case below.
			SystemLogID systemLogID = (SystemLogID)logInfo.EventID;
			// Each inner switch only lists IDs inside its own range. For example, EventID 15000
			// passes this test as false and then the 20113 test as true, so it reaches the middle
			// switch. An ID that lies within a range but is not listed there drops out to the
			// fallback at the end.
			if ((int)systemLogID <= 10401)
			{
				if ((int)systemLogID <= 10022)
				{
					switch (systemLogID)
					{
					case SystemLogID.SERVICE_START_FAIL:
						return resSystemLogEventID.SERVICE_START_FAIL;
					case SystemLogID.SERVICE_START_FAIL_MODULE:
						return resSystemLogEventID.SERVICE_START_FAIL_MODULE;
					case SystemLogID.SERVICE_SINGLE_ONLY:
						return resSystemLogEventID.SERVICE_SINGLE_ONLY;
					case SystemLogID.SERVICE_STARTING:
						return resSystemLogEventID.SERVICE_STARTING;
					case SystemLogID.SERVICE_STARED:
						return resSystemLogEventID.SERVICE_STARED;
					case SystemLogID.SERVICE_STOPING:
						return resSystemLogEventID.SERVICE_STOPING;
					case SystemLogID.SERVICE_STOPED:
						return resSystemLogEventID.SERVICE_STOPED;
					case SystemLogID.SERVICE_INIT_FAIL:
						return resSystemLogEventID.SERVICE_INIT_FAIL;
					case SystemLogID.SERVICE_INIT_FAIL_MODULE:
						return resSystemLogEventID.SERVICE_INIT_FAIL_MODULE;
					}
				}
				else
				{
					switch (systemLogID)
					{
					case SystemLogID.SERVICE_LICENSE_IS_EXPIRED_DBSYNC:
						return resSystemLogEventID.SERVICE_LICENSE_IS_EXPIRED_DBSYNC;
					case SystemLogID.SERVICE_START_FAIL_CLIENTSERVICE_PORT:
						return resSystemLogEventID.SERVICE_START_FAIL_CLIENTSERVICE_PORT;
					}
				}
			}
			else if ((int)systemLogID <= 20113)
			{
				switch (systemLogID)
				{
				case SystemLogID.SERVICE_DATA_READ_FAIL:
					return resSystemLogEventID.SERVICE_DATA_READ_FAIL;
				case SystemLogID.SERVICE_DATA_READ_FORMAT_FAIL:
					return resSystemLogEventID.SERVICE_DATA_READ_FORMAT_FAIL;
				case SystemLogID.SERVICE_DATA_READ_RULE_TRUNCATED:
					return resSystemLogEventID.SERVICE_DATA_READ_RULE_TRUNCATED;
				case SystemLogID.SERVICE_DATA_WRITE_FAIL:
					return resSystemLogEventID.SERVICE_DATA_WRITE_FAIL;
				case SystemLogID.SERVICE_DATA_WRITE_FORMAT_FAIL:
					return resSystemLogEventID.SERVICE_DATA_WRITE_FORMAT_FAIL;
				}
			}
			else
			{
				switch (systemLogID)
				{
				case SystemLogID.SERVICE_PLAN_RESTART:
					return resSystemLogEventID.SERVICE_PLAN_RESTART;
				case SystemLogID.SERVICE_WILL_EXPIRE_DBSYNC:
					return resSystemLogEventID.SERVICE_WILL_EXPIRE_DBSYNC;
				case SystemLogID.START_CUSTOMIZED_SERVICE:
					return resSystemLogEventID.START_CUSTOMIZED_SERVICE;
				case SystemLogID.SERVICE_SECURITY_PASSWORD_FAIL:
					return resSystemLogEventID.SERVICE_SECURITY_PASSWORD_FAIL;
				}
			}
			// This is the fallback for every unmatched ID. It is called with an empty argument
			// array, so it passes no data into the default message.
			return CommResult<int>.ParseDefMessage(logInfo.EventID, new string[0]);
		}
	}
}
