/*
 * Choice of simplified or traditional Chinese text conversion; Null, the value 0, is the default.
 */
namespace TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity.Conversion
{
    /// <summary>
    /// 字符串简繁转换
    /// </summary>
    public enum StringLanguageConversion
    {
        Null = 0,
        ToSimplified = 1,
        ToTraditional = 2,
    }
}
