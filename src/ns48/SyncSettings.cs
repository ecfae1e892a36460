namespace ns48
{
    /// <summary>A table's sampled mask range: MAX (Int64_0), MIN (Int64_1) and the row count (Int64_2).</summary>
    internal class SyncSettings
    {
        private long max;
        private long min;
        private long count;

        public long Int64_0
        {
            get { return this.max; }
            set { this.max = value; }
        }

        public long Int64_1
        {
            get { return this.min; }
            set { this.min = value; }
        }

        public long Int64_2
        {
            get { return this.count; }
            set { this.count = value; }
        }
    }
}
