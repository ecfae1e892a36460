using System.Collections.Generic;

namespace ns49
{
    /// <summary>The mask values of one window, in ascending order (incremental mode).</summary>
    internal class RowSetB
    {
        public readonly List<long> Values = new List<long>();
    }
}
