/*
 * Searches a list of index descriptions for the first index on a given owner, data source and
 * table that also includes a given column. The two lookups differ only in whether
 * CompareCompleteName or CompareSimpleName is called on each index.
 */
using System.Collections.Generic;

namespace TorlaLia.DataConnector.DBSchema.Entity
{
    public class DBIndexInfoColl : List<DBIndexInfo>
    {
        /// <summary>
        /// Returns the first match in list order, or null if none matches; the diacritic flag goes
        /// to both the name and column checks.
        /// </summary>
        public DBIndexInfo FindByCompleteName(string owner, string datasource, string table, string column, bool bDiacriticSensitive = false)
        {
            foreach (DBIndexInfo index in this)
            {
                if (index.CompareCompleteName(owner, datasource, table, bDiacriticSensitive))
                {
                    if (index.ColumnsColl.FindColumn(column, bDiacriticSensitive) != null)
                        return index;
                }
            }
            return null;
        }

        public DBIndexInfo FindBySimpleName(string owner, string datasource, string table, string column, bool bDiacriticSensitive = false)
        {
            foreach (DBIndexInfo index in this)
            {
                if (index.CompareSimpleName(owner, datasource, table, bDiacriticSensitive))
                {
                    if (index.ColumnsColl.FindColumn(column, bDiacriticSensitive) != null)
                        return index;
                }
            }
            return null;
        }
    }
}
