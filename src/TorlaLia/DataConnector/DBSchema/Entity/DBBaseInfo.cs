/*
 * Holds a database table's three-part name (catalog, schema and table) and compares it against
 * another name. CompareCompleteName needs all three parts to match, while CompareSimpleName looks
 * at the table name alone.
 */
using System;

namespace TorlaLia.DataConnector.DBSchema.Entity
{
    [Serializable]
    public class DBBaseInfo
    {

        #region property

        private string _tableCatalog;
        public string TableCatalog
        {
            get { return this._tableCatalog; }
            set { this._tableCatalog = value; }
        }

        private string _tableSchema;
        public string TableSchema
        {
            get { return this._tableSchema; }
            set { this._tableSchema = value; }
        }

        private string _tableName;
        public string TableName
        {
            get { return this._tableName; }
            set { this._tableName = value; }
        }

        #endregion

        /// <summary>
        /// Each part goes through string.Compare, so two null parts count as equal. With ignoreCase
        /// true, "Orders" matches "ORDERS".
        /// </summary>
        public bool CompareCompleteName(string catalog, string schema, string tableName2, bool ignoreCase)
        {
            return string.Compare(this._tableCatalog, catalog, ignoreCase) == 0
            && string.Compare(this._tableSchema, schema, ignoreCase) == 0
            && string.Compare(this._tableName, tableName2, ignoreCase) == 0;
        }

        /// <summary>
        /// The catalog and schema arguments are accepted but never read. Tables with the same name
        /// in different schemas therefore count as the same table here.
        /// </summary>
        public bool CompareSimpleName(string catalog, string schema, string tableName2, bool ignoreCase)
        {
            return string.Compare(this._tableName, tableName2, ignoreCase) == 0;
        }
    }
}
