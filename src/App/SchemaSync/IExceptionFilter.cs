/*
 * Sorts exceptions into retryable, fatal, timeout, lost-connection and duplicate cases, each
 * tested by its own bool check.
 */
using System;

namespace App.SchemaSync
{
    public interface IExceptionFilter
    {
        bool IsRetryable(Exception exception);
        bool IsFatal(Exception exception);
        bool IsTimeout(Exception exception);
        bool IsConnectionLost(Exception exception);
        bool IsDuplicate(Exception exception);
    }
}
