using System;

namespace App.Models
{
    internal static class ColumnTypes
    {
        /// <summary>The data type of text columns, the ones the string conversions apply to.</summary>
        public static readonly Type type_0 = typeof(string);
    }
}
