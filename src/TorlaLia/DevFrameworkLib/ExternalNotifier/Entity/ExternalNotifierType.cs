/*
 * Ways of notifying outside the service, with None as the default 0.
 */
namespace TorlaLia.DevFrameworkLib.ExternalNotifier.Entity
{
    /// <summary>
    /// 外部通知方式
    /// </summary>
    public enum ExternalNotifierType
    {
        None = 0,
        ExecuteFile = 1,
        SendMail = 2,
        WriteFile = 3,
    }
}
