using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

namespace TorlaLia.SyncNavigator.ExecLib.LogService.Resource
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class resDBSyncLogEventID
	{
		private static System.Resources.ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal resDBSyncLogEventID()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("TorlaLia.SyncNavigator.ExecLib.LogService.Resource.resDBSyncLogEventID", typeof(resDBSyncLogEventID).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static CultureInfo Culture
		{
			set
			{
				resourceCulture = value;
			}
		}

		internal static string SYNC_GLOBAL_STATE_MESSAGE
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_GLOBAL_STATE_MESSAGE", resourceCulture);
			}
		}

		internal static string SYNC_STARTED_TASKSCHEDULE
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_STARTED_TASKSCHEDULE", resourceCulture);
			}
		}

		internal static string SYNC_STARTED_REALSCHEDULE
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_STARTED_REALSCHEDULE", resourceCulture);
			}
		}

		internal static string SYNC_STARTED_MANUAL
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_STARTED_MANUAL", resourceCulture);
			}
		}

		internal static string SYNC_STOPED_FAIL
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_STOPED_FAIL", resourceCulture);
			}
		}

		internal static string SYNC_STOPED_EXCEPTION
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_STOPED_EXCEPTION", resourceCulture);
			}
		}

		internal static string SYNC_ABORTED
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_ABORTED", resourceCulture);
			}
		}

		internal static string SYNC_STOPED_SUCC_TASKSCHEDULE
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_STOPED_SUCC_TASKSCHEDULE", resourceCulture);
			}
		}

		internal static string SYNC_STOPED_SUCC_REALSCHEDULE
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_STOPED_SUCC_REALSCHEDULE", resourceCulture);
			}
		}

		internal static string SYNC_STOPED_SUCC_MANUAL
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_STOPED_SUCC_MANUAL", resourceCulture);
			}
		}

		internal static string START_FAIL_POOL_IS_LIMITED
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("START_FAIL_POOL_IS_LIMITED", resourceCulture);
			}
		}

		internal static string START_FAIL_IS_ALREADY_IN_SCH
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("START_FAIL_IS_ALREADY_IN_SCH", resourceCulture);
			}
		}

		internal static string SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR
		{
			get
			{
				return resDBSyncLogEventID.ResourceManager.GetString("SYNC_GLOBAL_RUN_OTHER_PROJ_ERROR", resourceCulture);
			}
		}
	}
}
