using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

namespace TorlaLia.SyncNavigator.ExecLib.LogService.Resource
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class resSystemLogEventID
	{
		private static System.Resources.ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal resSystemLogEventID()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("TorlaLia.SyncNavigator.ExecLib.LogService.Resource.resSystemLogEventID", typeof(resSystemLogEventID).Assembly);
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

		internal static string SERVICE_START_FAIL
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_START_FAIL", resourceCulture);
			}
		}

		internal static string SERVICE_START_FAIL_MODULE
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_START_FAIL_MODULE", resourceCulture);
			}
		}

		internal static string SERVICE_SINGLE_ONLY
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_SINGLE_ONLY", resourceCulture);
			}
		}

		internal static string SERVICE_STARTING
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_STARTING", resourceCulture);
			}
		}

		internal static string SERVICE_STARED
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_STARED", resourceCulture);
			}
		}

		internal static string SERVICE_STOPING
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_STOPING", resourceCulture);
			}
		}

		internal static string SERVICE_STOPED
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_STOPED", resourceCulture);
			}
		}

		internal static string SERVICE_INIT_FAIL
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_INIT_FAIL", resourceCulture);
			}
		}

		internal static string SERVICE_INIT_FAIL_MODULE
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_INIT_FAIL_MODULE", resourceCulture);
			}
		}

		internal static string SERVICE_LICENSE_IS_EXPIRED_DBSYNC
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_LICENSE_IS_EXPIRED_DBSYNC", resourceCulture);
			}
		}

		internal static string SERVICE_START_FAIL_CLIENTSERVICE_PORT
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_START_FAIL_CLIENTSERVICE_PORT", resourceCulture);
			}
		}

		internal static string SERVICE_DATA_READ_FAIL
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_DATA_READ_FAIL", resourceCulture);
			}
		}

		internal static string SERVICE_DATA_READ_FORMAT_FAIL
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_DATA_READ_FORMAT_FAIL", resourceCulture);
			}
		}

		internal static string SERVICE_DATA_READ_RULE_TRUNCATED
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_DATA_READ_RULE_TRUNCATED", resourceCulture);
			}
		}

		internal static string SERVICE_DATA_WRITE_FAIL
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_DATA_WRITE_FAIL", resourceCulture);
			}
		}

		internal static string SERVICE_DATA_WRITE_FORMAT_FAIL
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_DATA_WRITE_FORMAT_FAIL", resourceCulture);
			}
		}

		internal static string SERVICE_PLAN_RESTART
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_PLAN_RESTART", resourceCulture);
			}
		}

		internal static string SERVICE_WILL_EXPIRE_DBSYNC
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_WILL_EXPIRE_DBSYNC", resourceCulture);
			}
		}

		internal static string START_CUSTOMIZED_SERVICE
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("START_CUSTOMIZED_SERVICE", resourceCulture);
			}
		}

		internal static string SERVICE_SECURITY_PASSWORD_FAIL
		{
			get
			{
				return resSystemLogEventID.ResourceManager.GetString("SERVICE_SECURITY_PASSWORD_FAIL", resourceCulture);
			}
		}
	}
}
