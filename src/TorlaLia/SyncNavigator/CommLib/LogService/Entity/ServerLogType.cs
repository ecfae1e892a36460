/*
 * Selects which server log an entry goes to: system, admin or database sync.
 */
namespace TorlaLia.SyncNavigator.CommLib.LogService.Entity
{
    public enum ServerLogType
    {
        SystemLog = 1,
        AdminLog = 2,
        DBSyncLog = 3
    }
}
