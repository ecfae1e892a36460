using TorlaLia.SyncNavigator.CommLib.SyncService.Entity;

namespace ns36
{
	public static class SyncStateHelper
	{
		/// <summary>
		/// True for the states a run ends in: IsSucc, IsErr, IsAbort.
		/// </summary>
		public static bool smethod_1(SyncState state)
		{
			return state == SyncState.IsSucc || state == SyncState.IsErr || state == SyncState.IsAbort;
		}
	}
}
