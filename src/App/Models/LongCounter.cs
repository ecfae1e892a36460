using System.Threading;

namespace App.Models
{
    internal static class LongCounter
    {
        /// <summary>Adds delta to target atomically.</summary>
        public static void smethod_0(ref long target, long delta)
        {
            Interlocked.Add(ref target, delta);
        }

        /// <summary>A signed two-digit hour for a time zone offset: 8 gives "+08", -3 gives "-03".</summary>
        public static string TimeDifFormat(int hours)
        {
            return (hours < 0 ? "-" : "+") + System.Math.Abs(hours).ToString("D2");
        }
    }
}
