using System;
using AssemblyResolution;
using Mono.Unix;
using Mono.Unix.Native;

namespace ServiceHosting
{
    /// <summary>
    /// 同步服务程序: starts the service, runs until Ctrl+C or SIGTERM, then stops it.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // Hooked before any type from an embedded assembly is touched, so Run is a separate method.
            EmbeddedAssemblyResolver.Initialize();
            return Run();
        }

        private static int Run()
        {
            ServiceRunner runner = new ServiceRunner();
            runner.Start();
            UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
            runner.Stop();
            return 0;
        }
    }
}
