using System;

namespace ns53
{
    /// <summary>A column type that has no counterpart in the target database.</summary>
    [Serializable]
    public class SchemaException : Exception
    {
        private string typeName;
        private string target;

        public SchemaException(string typeName, string target)
            : base(string.Format("Column type '{0}' can not be converted for {1}.", typeName, target))
        {
            this.typeName = typeName;
            this.target = target;
        }

        /// <summary>The column type that could not be converted.</summary>
        public string String_0
        {
            get { return this.typeName; }
        }

        /// <summary>The target database.</summary>
        public string String_1
        {
            get { return this.target; }
        }
    }
}
