namespace TorlaLia.SyncNavigator.CommLib.LogService.Entity
{
    /// <summary>
    /// The part of the service a log entry comes from.
    /// </summary>
    public enum SystemSource
    {
        SYSTEM = 0,
        EX_MAILSENDER_IM = 1,
    }
}
