using System;

namespace ns53
{
    /// <summary>A value that could not be prepared for writing to the target.</summary>
    [Serializable]
    public class DataWriteException : Exception
    {
        public DataWriteException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
