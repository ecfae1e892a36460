using System;
using System.Collections.Generic;
using System.Data;

namespace App.Models
{
    /// <summary>Keeps the data tables of one window and disposes them all at the end.</summary>
    internal class DataTableDisposer : IDisposable
    {
        private readonly List<DataTable> tables = new List<DataTable>();

        public void method_0(DataTable table)
        {
            if (table != null && !this.tables.Contains(table))
            {
                this.tables.Add(table);
            }
        }

        public void Dispose()
        {
            foreach (DataTable table in this.tables)
            {
                table.Dispose();
            }
            this.tables.Clear();
        }
    }
}
