/*
 * Page sizes whose underlying values equal the row counts, from 5 to 100.
 */
namespace App.Intervals
{
    public enum PageSize
    {
        Five = 5,
        Ten = 10,
        Twenty = 20,
        Fifty = 50,
        Hundred = 100
    }

}
