using TorlaLia.DevFrameworkLib.TaskSchedule.Entity;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using ns34;

namespace ns38
{
	/// <summary>
	/// The service restart plan, kept in SYNC_EX_DATA/SYNC_RESTART_PLAN.xml.
	/// </summary>
	public class RestartPlanStore : PersistentCollection<TaskScheduleObject, RestartPlanColl, RestartPlanStore>
	{
		private RestartPlanStore()
		{
		}

		protected override string DATA_SAVE_PATH
		{
			get { return "SYNC_EX_DATA"; }
		}

		protected override string DATA_SAVE_FILE
		{
			get { return "SYNC_RESTART_PLAN"; }
		}

		protected override string APP_NAME
		{
			get { return "SYNC_RESTART_PLAN_MANAGER"; }
		}

		protected override SystemSource SourceID
		{
			get { return SystemSource.SYSTEM; }
		}

		/// <summary>
		/// Reads the file again and gives a copy of the plan, or null when none is stored.
		/// </summary>
		public static TaskScheduleObject Load()
		{
			RestartPlanStore store = Instance;
			lock (store.lockObject)
			{
				store.LoadDataByXMLFile();
				return store.DataColl.Items.Count > 0 ? ObjectCloner.Clone<TaskScheduleObject>(store.DataColl.Items[0]) : null;
			}
		}
	}
}
