using System;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity.Conversion;

namespace App.Codes
{
    /// <summary>
    /// The language conversion of string values. Declaration only, so that DbSyncWorker compiles;
    /// [engine-options] (issue 6) implements it.
    /// </summary>
    internal static class Class50
    {
        public static object smethod_1(object value, StringLanguageConversion kind)
        {
            throw new NotSupportedException("Language conversion is not implemented yet.");
        }
    }
}
