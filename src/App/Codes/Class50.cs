using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity.Conversion;

namespace App.Codes
{
    /// <summary>
    /// The Simplified/Traditional Chinese conversion of string values.
    /// </summary>
    public static class Class50
    {
        /// <summary>
        /// A string comes back converted as kind says; any other value, or kind Null, as it is.
        /// </summary>
        public static object smethod_1(object value, StringLanguageConversion kind)
        {
            string text = value as string;
            if (text == null)
            {
                return value;
            }
            switch (kind)
            {
                case StringLanguageConversion.ToSimplified:
                    return Stubs.ChineseConversion.ToSimplified(text);
                case StringLanguageConversion.ToTraditional:
                    return Stubs.ChineseConversion.ToTraditional(text);
                default:
                    return value;
            }
        }
    }
}
