/*
 * An exception that carries only a message, made serializable through the protected constructor
 * that restores it.
 */
using System;
using System.Runtime.Serialization;

namespace App.DataAccess
{
    [Serializable]
    public class SyncException : Exception
    {
        public SyncException(string message)
            : base(message)
        {
        }

        protected SyncException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
