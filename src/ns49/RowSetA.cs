using System.Collections.Generic;

namespace ns49
{
    /// <summary>
    /// The rows of one window as mask value plus key values (merge mode), sorted by mask and then
    /// by the text of the keys, so that both sides can be walked in the same order.
    /// </summary>
    internal class RowSetA
    {
        internal class Entry
        {
            public long Mask;
            public object[] Keys;
            public string KeyText;
        }

        public readonly List<Entry> Entries = new List<Entry>();

        public static int Compare(Entry a, Entry b)
        {
            int result = a.Mask.CompareTo(b.Mask);
            return result != 0 ? result : string.CompareOrdinal(a.KeyText, b.KeyText);
        }
    }
}
