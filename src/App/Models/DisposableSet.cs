using System;
using System.Collections.Generic;

namespace App.Models
{
    /// <summary>
    /// Disposes every member it holds when it is disposed; null members are skipped.
    /// </summary>
    public sealed class DisposableSet<T> : IDisposable where T : IDisposable
    {
        private readonly List<T> items = new List<T>();

        public void Add(T item)
        {
            items.Add(item);
        }

        public void Dispose()
        {
            foreach (T item in items)
            {
                if (item != null)
                {
                    item.Dispose();
                }
            }
            items.Clear();
        }
    }
}
