/*
 * Builds a system log entry from its type, SystemLogID, source id and data strings, stamped with
 * local time (DateTime.Now) when it is created.
 */
using System;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;

namespace LogMessageMapping
{
	public static class LogEntryFactory
	{
		public static LogEntry Create(LogType type, SystemLogID eventID, long sourceID, params string[] datas)
		{
			LogEntry entry = new LogEntry();
			entry.Type = type;
			entry.EventID = (int)eventID;
			entry.SourceID = sourceID;
			entry.Datas = datas;
			entry.EntryTime = DateTime.Now;
			return entry;
		}
	}
}
