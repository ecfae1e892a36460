using System;

namespace ns38
{
	public static class AppEnvironment
	{
		/// <summary>
		/// The program's folder.
		/// </summary>
		public static string StartupPath
		{
			get { return AppDomain.CurrentDomain.BaseDirectory; }
		}
	}
}
