using System;
using System.Collections;
using System.Collections.Generic;
using App.SyncServices;

namespace App.SyncOptions
{
    /// <summary>
    /// The ranges of mask values one window has to copy (or delete). ApplyMapping adds the values
    /// in ascending order; consecutive values form one range of at most maxRowsPerRange values.
    /// </summary>
    internal class FilterSet : IEnumerable<FilterSet.RangeFilter>
    {
        /// <summary>
        /// One range: every mask value from FIRST_TIME to LAST_TIME, or, when MUSID_COER holds an
        /// IN list, only the listed values. Keys holds the key tuples of the rows in merge mode.
        /// </summary>
        internal class RangeFilter
        {
            public long FIRST_TIME;
            public long LAST_TIME;
            public string MUSID_COER;
            public List<long> Values = new List<long>();
            public List<object[]> Keys = new List<object[]>();
        }

        private readonly List<RangeFilter> ranges;
        private readonly int maxRowsPerRange;
        private RangeFilter current;

        public FilterSet(int capacity, int maxRowsPerRange)
        {
            this.ranges = new List<RangeFilter>(Math.Min(Math.Max(capacity, 0), 4096));
            this.maxRowsPerRange = maxRowsPerRange < 1 ? 1 : maxRowsPerRange;
        }

        public int Count
        {
            get { return this.ranges.Count; }
        }

        public RangeFilter this[int index]
        {
            get { return this.ranges[index]; }
        }

        /// <summary>Clears every range.</summary>
        public void method_0()
        {
            this.ranges.Clear();
            this.current = null;
        }

        /// <summary>
        /// Adds one value (with its key tuple in merge mode) to the current range, opening a new
        /// range when none is open or the current one is full.
        /// </summary>
        public void method_1(long value, object[] keys)
        {
            if (this.current == null || this.current.Values.Count >= this.maxRowsPerRange)
            {
                this.current = new RangeFilter();
                this.current.FIRST_TIME = value;
                this.ranges.Add(this.current);
            }
            this.current.LAST_TIME = value;
            this.current.Values.Add(value);
            if (keys != null)
            {
                this.current.Keys.Add(keys);
            }
        }

        /// <summary>Closes the current range: the next value starts a new one.</summary>
        public void method_2()
        {
            this.current = null;
        }

        /// <summary>
        /// Combines runs of adjacent small ranges into one range with an IN list of at most
        /// maxValuesPerRange values, formatted by the table (source or target form). A range that
        /// is larger on its own stays a plain BETWEEN range.
        /// </summary>
        public void method_3(ISyncTable table, int maxValuesPerRange, bool isSource)
        {
            List<RangeFilter> combined = new List<RangeFilter>();
            List<RangeFilter> group = new List<RangeFilter>();
            int groupValues = 0;
            foreach (RangeFilter range in this.ranges)
            {
                if (group.Count > 0 && (groupValues + range.Values.Count > maxValuesPerRange || range.Values.Count > maxValuesPerRange))
                {
                    combined.Add(Combine(group, table, isSource));
                    group.Clear();
                    groupValues = 0;
                }
                group.Add(range);
                groupValues += range.Values.Count;
            }
            if (group.Count > 0)
            {
                combined.Add(Combine(group, table, isSource));
            }
            this.ranges.Clear();
            this.ranges.AddRange(combined);
            this.current = null;
        }

        private static RangeFilter Combine(List<RangeFilter> group, ISyncTable table, bool isSource)
        {
            if (group.Count == 1)
            {
                return group[0];
            }
            RangeFilter result = new RangeFilter();
            result.FIRST_TIME = group[0].FIRST_TIME;
            result.LAST_TIME = group[group.Count - 1].LAST_TIME;
            List<string> literals = new List<string>();
            foreach (RangeFilter range in group)
            {
                result.Values.AddRange(range.Values);
                result.Keys.AddRange(range.Keys);
                foreach (long value in range.Values)
                {
                    literals.Add(isSource ? table.FormatKey(value) : table.FormatKeyValue(value));
                }
            }
            result.MUSID_COER = string.Join(",", literals);
            return result;
        }

        public IEnumerator<RangeFilter> GetEnumerator()
        {
            return this.ranges.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.ranges.GetEnumerator();
        }
    }
}
