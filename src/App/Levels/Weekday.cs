/*
 * Days numbered from Sunday as 0 to Saturday as 6, the same as System.DayOfWeek, so the two cast
 * between each other.
 */
namespace App.Levels
{

    public enum Weekday
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6
    }

}
