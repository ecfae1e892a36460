using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;

namespace TorlaLia.SyncNavigator.ExecLib.LogService.Resource
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class resAdminLogEventID
	{
		private static System.Resources.ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal resAdminLogEventID()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("TorlaLia.SyncNavigator.ExecLib.LogService.Resource.resAdminLogEventID", typeof(resAdminLogEventID).Assembly);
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

		internal static string ADMIN_USER_LOGIN
		{
			get
			{
				return resAdminLogEventID.ResourceManager.GetString("ADMIN_USER_LOGIN", resourceCulture);
			}
		}

		internal static string ADMIN_USER_LOGOUT
		{
			get
			{
				return resAdminLogEventID.ResourceManager.GetString("ADMIN_USER_LOGOUT", resourceCulture);
			}
		}
	}
}
