using System;
using TorlaLia.DevFrameworkLib.ExtendData.Entity;
using TorlaLia.DevFrameworkLib.ExternalNotifier.Entity;

namespace ns55
{
    /// <summary>
    /// Sends a project's external notification. Declaration only, so that DbSyncWorker compiles;
    /// [engine-options] (issue 6) implements the notifier kinds.
    /// </summary>
    internal static class NotifierInvoker
    {
        public static void smethod_0(ExternalNotifierObject notifier, object[] args, Func<string, object[], string> formatter, Func<string, EMailSenderObject> findSender)
        {
            throw new NotSupportedException("External notifiers are not implemented yet.");
        }
    }
}
