/*
 * Chooses database or file synchronization, with Any as the zero value.
 */
namespace TorlaLia.SyncNavigator.CommLib.Entity
{
    public enum DataSyncType
    {
        Any = 0,
        DBSync = 1,
        FileSync = 2
    }
}
