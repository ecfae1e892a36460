/*
 * Holds the sync project items of one project as a list and finds or orders them. Both lookups
 * scan the list front to back and return the first match, or null when nothing matches, so when
 * several items match, the current list order decides which one comes back. Calling SortByOrderID
 * first makes the item with the lowest OrderID win. Sorting uses CompareOrderID, which orders by
 * OrderID and then by source object name.
 */
using System;
using System.Xml.Serialization;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;

using TorlaLia.CommLibrary.Entity;

namespace TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity
{
    #region 同步对象集(Collection定义)
    /// <summary>
    /// 提供ProjectItem集合的包容类
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "DBSyncProjectItemColl")]
    public class DBSyncProjectItemColl : BaseColl<DBSyncProjectItem>
    {
        /// <summary>
        /// (按优先级排序)根据限定名称获取指定同步对象
        /// </summary>
        /// <param name="catalog">源端数据库</param>
        /// <param name="schema">源端构架</param>
        /// <param name="tableName">源端对象名称</param>
        /// <returns>同步对象</returns>
        public DBSyncProjectItem QueryByGenericName(string catalog, string schema, string tableName)
        {
            foreach (DBSyncProjectItem item in this)
            {
                // Schema and object name must both match, and string == is ordinal and
                // case-sensitive, so "dbo" does not match "DBO".
                if (item.SourceSchema == schema && item.SourceObjectName == tableName)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// 通过用户自定义标识获取指定同步对象
        /// </summary>
        /// <param name="uid">用户自定义标识</param>
        /// <returns>数据对象</returns>
        public DBSyncProjectItem QueryByUID(long uid)
        {
            foreach (DBSyncProjectItem item in this)
            {
                // When two items share the same Int64_0 value, the one earliest in list order is
                // returned.
                if (item.Int64_0 == uid)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// 排序当前集合
        /// </summary>
        public void SortByOrderID()
        {
            // List.Sort is not stable, but equal OrderIDs are still ordered by the name fallback
            // in CompareOrderID.
            this.Sort(CompareOrderID);
        }
        /// <summary>
        /// 比较MapObject优先级
        /// </summary>
        private int CompareOrderID(DBSyncProjectItem iA, DBSyncProjectItem iB)
        {
            // A negative result puts iA first: OrderID 2 against 5 gives -3. Equal OrderIDs give 0
            // and fall through to the name, so "Orders" against "Customers" puts Customers first.
            int tReturn = iA.OrderID - iB.OrderID;
            if (tReturn == 0)
                return string.Compare(iA.SourceObjectName, iB.SourceObjectName);
            else
                return tReturn;
        }
    }
    #endregion
}
