namespace TorlaLia.SyncNavigator.SyncLib.Entity
{
    /// <summary>Which side of a sync item a table is.</summary>
    public enum SyncDirection
    {
        Source,
        Dest
    }
}
