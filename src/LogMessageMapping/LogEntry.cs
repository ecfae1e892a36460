using System;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;

namespace LogMessageMapping
{
	/// <summary>
	/// A system log entry (EventID is a SystemLogID).
	/// </summary>
	[Serializable]
	public class LogEntry : LogInfo
	{
	}
}
