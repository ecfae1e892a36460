/*
 * Three sync modes with a uint underlying type; Full is the zero default.
 */
namespace App.Modes
{
    public enum SyncMode : uint
    {
        Full,
        Incremental,
        Merge
    }
}
