/*
 * Gives the shared exception classifier the SQL Server error numbers, read from
 * SqlException.Number. Any other exception yields null and matches no list, but its inner
 * exceptions are still checked.
 */
using System;
using System.Data.SqlClient;

namespace ns27
{
    internal class SqlServerExceptionFilter : ExceptionFilterBase
    {
        protected override int[] DuplicateColumn { get { return new[] { 2705 }; } }
        /// <summary>
        /// Two numbers are listed here, so a match on either one makes IsDuplicate true.
        /// </summary>
        protected override int[] DuplicateIndex { get { return new[] { 1913, 2714 }; } }
        protected override int[] ValueRefused { get { return new[] { 515, 8152, 2628, 245, 8114 }; } }
        protected override int[] ForeignKey { get { return new[] { 547 }; } }
        protected override int[] Deadlock { get { return new[] { 1205 }; } }

        protected override int? ErrorNumber(Exception exception)
        {
            SqlException sqlException = exception as SqlException;
            return sqlException == null ? (int?)null : sqlException.Number;
        }
    }
}
