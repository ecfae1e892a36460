namespace App.Models
{
    /// <summary>
    /// A lock object, used only as a monitor.
    /// </summary>
    public sealed class SyncLock
    {
    }
}
