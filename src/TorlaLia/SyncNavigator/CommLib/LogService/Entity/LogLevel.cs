/*
 * Five importance levels for log entries; a smaller number means a more important entry.
 */
namespace TorlaLia.SyncNavigator.CommLib.LogService.Entity
{
    public enum LogLevel
    {
        LEVEL_1 = 1,   // 最重要
        LEVEL_2 = 2,
        LEVEL_3 = 3,
        LEVEL_4 = 4,
        LEVEL_5 = 5,   // 最不重要
    }
}
