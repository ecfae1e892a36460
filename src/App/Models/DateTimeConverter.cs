using System;

namespace App.Models
{
    internal static class DateTimeConverter
    {
        /// <summary>Whole seconds from epoch to t.</summary>
        public static long smethod_10(DateTime t, DateTime epoch)
        {
            return (long)(t - epoch).TotalSeconds;
        }

        /// <summary>epoch plus the given seconds.</summary>
        public static DateTime smethod_11(long seconds, DateTime epoch)
        {
            return epoch.AddSeconds(seconds);
        }
    }
}
