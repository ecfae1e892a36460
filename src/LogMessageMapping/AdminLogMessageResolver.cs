/*
 * Turns an admin log entry's event id into text: login and logout map to the resAdminLogEventID
 * string of the same name, and any other id falls back to CommResult's default message for the raw
 * id.
 */
using TorlaLia.CommLibrary.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.ExecLib.LogService.Resource;

namespace LogMessageMapping
{
	internal static class AdminLogMessageResolver
	{
		internal static string GetMessage(LogInfo logInfo)
		{
			AdminLogID adminLogID = (AdminLogID)logInfo.EventID;
			switch (adminLogID)
			{
			case AdminLogID.ADMIN_USER_LOGIN:
				return resAdminLogEventID.ADMIN_USER_LOGIN;
			case AdminLogID.ADMIN_USER_LOGOUT:
				return resAdminLogEventID.ADMIN_USER_LOGOUT;
			}
			return CommResult<int>.ParseDefMessage(logInfo.EventID, new string[0]);
		}
	}
}
