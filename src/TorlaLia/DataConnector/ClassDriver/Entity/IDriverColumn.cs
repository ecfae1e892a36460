/*
 * Attribute placed on class members to mark them as generated columns. It carries a column type
 * and an optional internal name, which stays null unless the two-argument constructor or the
 * setter supplies it.
 */
using System;

namespace TorlaLia.DataConnector.ClassDriver.Entity
{
    /// <summary>
    /// 扩展属性，用来生成列
    /// </summary>
    public class IDriverColumn : Attribute
    {
        #region 属性
        private IDriverColumnType _type;
        /// <summary>
        /// 列类型
        /// </summary>
        public IDriverColumnType Type { get { return _type; } set { _type = value; } }

        private string _originName = null;
        /// <summary>
        /// 类内部名字
        /// </summary>
        public string OriginName { get { return _originName; } set { _originName = value; } }
        #endregion

        #region 构造

        /// <summary>
        /// Leaves OriginName null; use the two-argument form when an internal name is needed.
        /// </summary>
        public IDriverColumn(IDriverColumnType type)
        {
            _type = type;
        }

        public IDriverColumn(IDriverColumnType type, string originName)
        {
            this._type = type;
            this._originName = originName;
        }
        #endregion

    }    
}
