using System;
using System.IO;
using System.Text;
using LogMessageMapping;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;

namespace ns69
{
	/// <summary>
	/// Writes log entries: one line per entry, appended to LOG/SystemLog/yyyyMMdd.log (system entries)
	/// or LOG/DBSyncLog/yyyyMMdd.log (db-sync entries) under the program's folder, and to the console.
	/// An entry's Datas2 (the arguments of its message) follow the text on its line.
	/// </summary>
	public static class LogFormatter<T> where T : LogInfo
	{
		private static readonly object fileLock = new object();

		/// <summary>
		/// Never throws: callers write from catch blocks.
		/// </summary>
		public static void Write(T entry)
		{
			try
			{
				if (entry == null)
				{
					return;
				}
				ServerLogType serverLogType = entry is LogEntryType ? ServerLogType.DBSyncLog : ServerLogType.SystemLog;
				string text = null;
				try
				{
					text = LogPresentation.FormatMessage(entry, serverLogType);
				}
				catch
				{
				}
				DateTime time = entry.EntryTime == DateTime.MinValue ? DateTime.Now : entry.EntryTime;
				string line = string.Format("{0:yyyy-MM-dd HH:mm:ss}\t{1}\t{2}\t{3}\t{4}", time, entry.Type, entry.EventID, entry.SourceID, text);
				if (entry.Datas2 != null && entry.Datas2.Length > 0)
				{
					line += "\t" + string.Join(" | ", entry.Datas2);
				}
				try
				{
					Console.WriteLine(line);
				}
				catch
				{
				}
				string folder = Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LOG"), serverLogType.ToString());
				lock (fileLock)
				{
					Directory.CreateDirectory(folder);
					File.AppendAllText(Path.Combine(folder, time.ToString("yyyyMMdd") + ".log"), line + Environment.NewLine, Encoding.UTF8);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// A code as the text stored in an entry's Datas: its number.
		/// </summary>
		public static string smethod_3(Enum code)
		{
			return code == null ? null : Convert.ToInt64(code).ToString();
		}
	}
}
