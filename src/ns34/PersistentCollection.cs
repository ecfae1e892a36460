using System;
using System.IO;
using System.Xml.Serialization;
using App.Models;
using LogMessageMapping;
using ns69;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;

namespace ns34
{
	/// <summary>
	/// A collection kept as XML in &lt;program folder&gt;/DATA_SAVE_PATH/DATA_SAVE_FILE.xml. A missing file is an
	/// empty collection. Read and write failures are written to the system log with SourceID and APP_NAME.
	/// </summary>
	public abstract class PersistentCollection<T, TColl, TSelf> : ProgressHub<TSelf>
		where T : IVersionedItem
		where TColl : BaseIdeList<T>, new()
		where TSelf : PersistentCollection<T, TColl, TSelf>
	{
		protected readonly SyncLock lockObject = new SyncLock();

		private TColl _dataColl = new TColl();

		/// <summary>
		/// The live collection; never null.
		/// </summary>
		public TColl DataColl
		{
			get { return _dataColl; }
			protected set { _dataColl = value ?? new TColl(); }
		}

		protected abstract string DATA_SAVE_PATH { get; }

		protected abstract string DATA_SAVE_FILE { get; }

		protected abstract string APP_NAME { get; }

		protected abstract SystemSource SourceID { get; }

		protected string DataFilePath
		{
			get { return Path.Combine(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DATA_SAVE_PATH), DATA_SAVE_FILE + ".xml"); }
		}

		/// <summary>
		/// Reads the file into DataColl; on failure DataColl stays as it was and false is returned.
		/// </summary>
		public bool LoadDataByXMLFile()
		{
			lock (lockObject)
			{
				string path = DataFilePath;
				if (!File.Exists(path))
				{
					DataColl = new TColl();
					return true;
				}
				TColl newColl;
				try
				{
					using (FileStream stream = File.OpenRead(path))
					{
						newColl = (TColl)new XmlSerializer(typeof(TColl)).Deserialize(stream);
					}
				}
				catch (InvalidOperationException ex)
				{
					WriteLog(SystemLogID.SERVICE_DATA_READ_FORMAT_FAIL, ex);
					return false;
				}
				catch (Exception ex)
				{
					WriteLog(SystemLogID.SERVICE_DATA_READ_FAIL, ex);
					return false;
				}
				if (!OnWhileLoadData(newColl))
				{
					return false;
				}
				DataColl = newColl;
				return true;
			}
		}

		/// <summary>
		/// Writes a copy of the collection (passed through OnWhiteSaveData) to the file and keeps the
		/// collection itself, untouched, as DataColl.
		/// </summary>
		public bool SaveData(TColl newColl)
		{
			lock (lockObject)
			{
				try
				{
					XmlSerializer serializer = new XmlSerializer(typeof(TColl));
					TColl copy;
					using (MemoryStream stream = new MemoryStream())
					{
						serializer.Serialize(stream, newColl);
						stream.Position = 0;
						copy = (TColl)serializer.Deserialize(stream);
					}
					OnWhiteSaveData(copy);
					using (MemoryStream stream = new MemoryStream())
					{
						serializer.Serialize(stream, copy);
						Directory.CreateDirectory(Path.GetDirectoryName(DataFilePath));
						File.WriteAllBytes(DataFilePath, stream.ToArray());
					}
				}
				catch (InvalidOperationException ex)
				{
					WriteLog(SystemLogID.SERVICE_DATA_WRITE_FORMAT_FAIL, ex);
					return false;
				}
				catch (Exception ex)
				{
					WriteLog(SystemLogID.SERVICE_DATA_WRITE_FAIL, ex);
					return false;
				}
				DataColl = newColl;
				return true;
			}
		}

		/// <summary>
		/// Called with a freshly read collection before it becomes DataColl; false rejects it.
		/// </summary>
		protected virtual bool OnWhileLoadData(TColl newColl)
		{
			return true;
		}

		/// <summary>
		/// Called with the copy that is about to be written.
		/// </summary>
		protected virtual void OnWhiteSaveData(TColl newColl)
		{
		}

		private void WriteLog(SystemLogID logID, Exception ex)
		{
			LogFormatter<LogEntry>.Write(LogEntryFactory.Create(LogType.Error, logID, (long)SourceID, APP_NAME, ex.Message));
		}
	}
}
