/*
 * Gives the shared exception classifier the MySQL server error numbers for each category. Each
 * property builds a new array every time it is read. Only a MySqlException yields a number, so any
 * other exception in the inner chain matches nothing.
 */
using System;
using MySqlConnector;

namespace ns27
{
    internal class MySqlExceptionFilter : ExceptionFilterBase
    {
        protected override int[] DuplicateColumn { get { return new[] { 1060 }; } }
        protected override int[] DuplicateIndex { get { return new[] { 1061 }; } }
        protected override int[] ValueRefused { get { return new[] { 1048, 1364, 1406, 1264, 1366, 1292 }; } }
        protected override int[] ForeignKey { get { return new[] { 1451, 1452, 1216, 1217 }; } }
        protected override int[] Deadlock { get { return new[] { 1205, 1213 }; } }

        protected override int? ErrorNumber(Exception exception)
        {
            MySqlException mySqlException = exception as MySqlException;
            return mySqlException == null ? (int?)null : mySqlException.Number;
        }
    }
}
