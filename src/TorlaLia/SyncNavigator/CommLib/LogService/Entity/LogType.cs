/*
 * Severity category of a log entry, numbered from 1 to 4.
 */
namespace TorlaLia.SyncNavigator.CommLib.LogService.Entity
{
    public enum LogType
    {
        Info = 1,
        Alert = 2,
        Error = 3,
        CerError = 4,
    }
}
