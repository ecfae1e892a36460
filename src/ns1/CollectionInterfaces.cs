/*
 * Declares empty marker interfaces. The two collection interfaces require their second type
 * parameter to be an enumerable of the first.
 */
using System.Collections.Generic;

namespace ns1
{
    public interface IReadableCollection<T, TCollection> where TCollection : IEnumerable<T>
    {
    }

    public interface IWritableCollection<T, TCollection> where TCollection : IEnumerable<T>
    {
    }

    public interface IDataSource
    {
    }
}
