namespace ns37
{
	/// <summary>
	/// Run-time switches of the licence.
	/// </summary>
	public static class SyncRuntimeOptions
	{
		/// <summary>
		/// No licence can be installed in this build: always expired. TryStartTask then answers
		/// LICENSE_IS_EXPIRED and RunWork does nothing.
		/// </summary>
		public static bool IsLicenseExpired
		{
			get { return true; }
		}

		/// <summary>
		/// Restricted mode: one thread per project and no continuous runs. Off.
		/// </summary>
		public static bool Boolean_1
		{
			get { return false; }
		}
	}
}
