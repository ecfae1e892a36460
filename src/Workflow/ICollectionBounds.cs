/*
 * Combines the readable and writable collection contracts over a TCollection that must enumerate
 * T, and adds flags describing the collection's state.
 */
using System.Collections.Generic;
using ns1;

namespace Workflow
{
    public interface ICollectionBounds<T, TCollection> : IReadableCollection<T, TCollection>, IWritableCollection<T, TCollection> where TCollection : IEnumerable<T>
    {
        // Properties
        bool IsReadOnly { get; }
        bool IsFixedSize { get; }
        bool IsSorted { get; }
        bool IsEmpty { get; }
    }
}
