using System;
using System.Globalization;

namespace App.Models
{
    public static class ValueConverter
    {
        /// <summary>
        /// Converts a database or settings value; null and DBNull give default(T).
        /// </summary>
        public static T ConvertTo<T>(object value)
        {
            if (value == null || value is DBNull) return default(T);
            if (value is T) return (T)value;
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// As ConvertTo, but null, DBNull and empty text give defaultValue.
        /// </summary>
        public static T ConvertTo<T>(object value, T defaultValue)
        {
            if (value == null || value is DBNull || (value is string && ((string)value).Length == 0)) return defaultValue;
            return ConvertTo<T>(value);
        }
    }
}
