using System;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;

namespace LogMessageMapping
{
	public static class LogEntryFactory2
	{
		/// <summary>
		/// datas: the display values (the message code); datas2: the description (its arguments).
		/// </summary>
		public static LogEntryType Create(LogType type, DBSyncLogID eventID, long sourceID, string[] datas, string[] datas2)
		{
			LogEntryType entry = new LogEntryType();
			entry.Type = type;
			entry.EventID = (int)eventID;
			entry.SourceID = sourceID;
			entry.Datas = datas;
			entry.Datas2 = datas2;
			entry.EntryTime = DateTime.Now;
			return entry;
		}

		public static LogEntryType Create(DBSyncLogID eventID, long sourceID)
		{
			return Create(LogType.Info, eventID, sourceID, null, null);
		}
	}
}
