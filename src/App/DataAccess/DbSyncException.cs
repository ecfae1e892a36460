using System;
using System.Runtime.Serialization;

namespace App.DataAccess
{
    /// <summary>
    /// The connection was lost or timed out while syncing; the worker may retry.
    /// </summary>
    [Serializable]
    public class DbSyncException : Exception
    {
        public DbSyncException()
        {
        }

        protected DbSyncException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
