using System;
using System.Threading;

namespace App.DataAccess
{
    /// <summary>
    /// Runs one piece of work on the caller's thread and tries it again, up to the given number
    /// of attempts, waiting between attempts, until the token source is cancelled. The last
    /// failure is rethrown.
    /// </summary>
    public class ParallelRunner
    {
        private int waitMilliseconds;
        private int attempts;
        private CancellationTokenSource cancelSource;

        public ParallelRunner(object owner, int parallelism, int waitMilliseconds, int attempts, CancellationTokenSource cancelSource)
        {
            this.waitMilliseconds = waitMilliseconds;
            this.attempts = attempts;
            this.cancelSource = cancelSource;
        }

        public void method_0(Action<object> work, object state)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    work(state);
                    return;
                }
                catch (Exception)
                {
                    bool cancelled = this.cancelSource != null && this.cancelSource.IsCancellationRequested;
                    if (attempt >= this.attempts || cancelled)
                    {
                        throw;
                    }
                }
                if (this.cancelSource != null)
                {
                    this.cancelSource.Token.WaitHandle.WaitOne(this.waitMilliseconds);
                }
                else
                {
                    Thread.Sleep(this.waitMilliseconds);
                }
            }
        }
    }
}
