using System;
using TorlaLia.CommLibrary.Entity;

namespace App.Models
{
    public static class ConnectResultFormatter
    {
        /// <summary>
        /// The result's message (resource text with its arguments) between prefix and suffix;
        /// defaultText (or "") when there is no result, e.g. when no connect attempt ran.
        /// </summary>
        public static string ToStringWithRes<T>(CommResult<T> result, string prefix, string suffix, string defaultText)
        {
            if (result == null) return defaultText ?? string.Empty;
            return prefix + result.ParseMessage() + suffix;
        }
    }
}
