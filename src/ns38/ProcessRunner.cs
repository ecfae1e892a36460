using System.Diagnostics;

namespace ns38
{
	public static class ProcessRunner
	{
		/// <summary>
		/// Starts a program with its arguments, and waits for it to end if asked to.
		/// </summary>
		public static void Start(string fileName, string arguments, bool wait)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo(fileName, arguments);
			startInfo.UseShellExecute = false;
			using (Process process = Process.Start(startInfo))
			{
				if (wait && process != null)
				{
					process.WaitForExit();
				}
			}
		}
	}
}
