using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;

namespace TorlaLia.SyncNavigator.ExecLib.LogService.Resource
{
	[DebuggerNonUserCode]
	[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	internal class resLogInfoIcon
	{
		private static System.Resources.ResourceManager resourceMan;

		private static CultureInfo resourceCulture;

		internal resLogInfoIcon()
		{
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("TorlaLia.SyncNavigator.ExecLib.LogService.Resource.resLogInfoIcon", typeof(resLogInfoIcon).Assembly);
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

		internal static Bitmap AlertS
		{
			get
			{
				object @object = resLogInfoIcon.ResourceManager.GetObject("AlertS", resourceCulture);
				return (Bitmap)@object;
			}
		}

		internal static Bitmap InfoS
		{
			get
			{
				object @object = resLogInfoIcon.ResourceManager.GetObject("InfoS", resourceCulture);
				return (Bitmap)@object;
			}
		}

		internal static Bitmap OKS
		{
			get
			{
				object @object = resLogInfoIcon.ResourceManager.GetObject("OKS", resourceCulture);
				return (Bitmap)@object;
			}
		}

		internal static Bitmap QuestionS
		{
			get
			{
				object @object = resLogInfoIcon.ResourceManager.GetObject("QuestionS", resourceCulture);
				return (Bitmap)@object;
			}
		}

		internal static Bitmap StopS
		{
			get
			{
				object @object = resLogInfoIcon.ResourceManager.GetObject("StopS", resourceCulture);
				return (Bitmap)@object;
			}
		}
	}
}
