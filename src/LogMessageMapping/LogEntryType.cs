using System;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;

namespace LogMessageMapping
{
	/// <summary>
	/// A db-sync log entry (EventID is a DBSyncLogID).
	/// </summary>
	[Serializable]
	public class LogEntryType : LogInfo
	{
	}
}
