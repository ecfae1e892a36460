using System;
using System.Collections.Generic;
using System.Text;

namespace App.Models
{
    public static class StringHelper
    {
        public static bool _EqualsIc(string a, string b, bool ignoreCase)
        {
            return string.Equals(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// A new unique name: the prefix followed by a new GUID (32 hex digits, or the hyphenated
        /// form when withHyphens is true).
        /// </summary>
        public static string smethod_4(string prefix, bool withHyphens)
        {
            return prefix + Guid.NewGuid().ToString(withHyphens ? "D" : "N");
        }

        /// <summary>
        /// Joins the items with the separator, each wrapped in prefix and suffix. Null or empty
        /// items are left out when skipEmpty is true; null items give "".
        /// </summary>
        public static string smethod_16(IEnumerable<string> items, string separator, string prefix, string suffix, bool skipEmpty)
        {
            StringBuilder result = new StringBuilder();
            if (items == null) return string.Empty;
            foreach (string item in items)
            {
                if (skipEmpty && string.IsNullOrEmpty(item)) continue;
                if (result.Length > 0) result.Append(separator);
                result.Append(prefix).Append(item).Append(suffix);
            }
            return result.ToString();
        }
    }
}
