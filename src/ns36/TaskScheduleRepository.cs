/*
 * Holds the schedules of the sync projects as an XML-backed collection, loaded once when the
 * instance is built. Look-ups run under the base class lock and return deep copies.
 */
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.CommLib.ScheduleService.TaskSchedule.SyncDB.Entity;
using ns34;
using ns38;

namespace ns36
{
	/// <summary>
	/// The schedules of the sync projects, kept in SYNC_DATA/SYNC_TASK_SCHEDULE.xml.
	/// </summary>
	public class TaskScheduleRepository : PersistentCollection<DBSyncTaskScheduleInfo, DBSyncTaskScheduleInfoColl, TaskScheduleRepository>
	{
		private TaskScheduleRepository()
		{
			// The result is ignored. If the file cannot be read, DataColl keeps its initial empty
			// collection, and the failure shows only in the system log.
			this.LoadDataByXMLFile();
		}

		protected override string DATA_SAVE_PATH
		{
			get { return "SYNC_DATA"; }
		}

		protected override string DATA_SAVE_FILE
		{
			get { return "SYNC_TASK_SCHEDULE"; }
		}

		protected override string APP_NAME
		{
			get { return "SYNC_TASK_SCHEDULE_MANAGER"; }
		}

		protected override SystemSource SourceID
		{
			get { return SystemSource.SYSTEM; }
		}

		/// <summary>
		/// Copies of the schedules of the project (PointID), in stored order.
		/// </summary>
		public DBSyncTaskScheduleInfoColl SelectByPointID(long projectId)
		{
			lock (lockObject)
			{
				DBSyncTaskScheduleInfoColl result = new DBSyncTaskScheduleInfoColl();
				foreach (DBSyncTaskScheduleInfo item in DataColl.Items)
				{
					if (item.PointID == projectId)
					{
						// Each match is a binary deep copy, so a caller can change it without
						// touching the stored schedule.
						result.Items.Add(ObjectCloner.Clone<DBSyncTaskScheduleInfo>(item));
					}
				}
				return result;
			}
		}
	}
}
