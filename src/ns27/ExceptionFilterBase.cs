using System;
using App.SchemaSync;

namespace ns27
{
    /// <summary>
    /// Classifies the server errors the sync worker reports. The worker asks IsConnectionLost
    /// after ADD COLUMN failed (duplicate column name), IsDuplicate after CREATE INDEX failed
    /// (duplicate index name), IsTimeout after a write failed (a column property or constraint
    /// refused the value) and IsFatal (a foreign key refused the row). The exception and its
    /// inner exceptions are looked at.
    /// </summary>
    internal abstract class ExceptionFilterBase : IExceptionFilter
    {
        protected abstract int[] DuplicateColumn { get; }
        protected abstract int[] DuplicateIndex { get; }
        protected abstract int[] ValueRefused { get; }
        protected abstract int[] ForeignKey { get; }
        protected abstract int[] Deadlock { get; }

        /// <summary>
        /// The server's error number, or null for other exceptions.
        /// </summary>
        protected abstract int? ErrorNumber(Exception exception);

        private bool Matches(Exception exception, int[] numbers)
        {
            for (; exception != null; exception = exception.InnerException)
            {
                int? number = ErrorNumber(exception);
                if (number != null && Array.IndexOf(numbers, number.Value) >= 0) return true;
            }
            return false;
        }

        public bool IsRetryable(Exception exception) { return Matches(exception, Deadlock); }

        public bool IsFatal(Exception exception) { return Matches(exception, ForeignKey); }

        public bool IsTimeout(Exception exception) { return Matches(exception, ValueRefused); }

        public bool IsConnectionLost(Exception exception) { return Matches(exception, DuplicateColumn); }

        public bool IsDuplicate(Exception exception) { return Matches(exception, DuplicateIndex); }
    }
}
