using System;

namespace TorlaLia.CommLibrary.Entity
{
    /// <summary>
    /// 数据字典Item类扩展
    /// </summary>
    /// <typeparam name="TKEY">数据字典的Key</typeparam>
    /// <typeparam name="TVALUE">数据字典的Value</typeparam>
    [Serializable]
    public class CommDicItemEx<TKEY, TVALUE>
    {
        /// <summary>
        /// 元素的Key
        /// </summary>
        private TKEY _key;

        /// <summary>
        /// 元素的Value
        /// </summary>
        private TVALUE _value;

        /// <summary>
        /// 元素的Key
        /// </summary>
        public TKEY Key
        {
            // After the parameterless constructor, Key and Value hold their type defaults, such as
            // null or zero, until they are set.
            get { return _key; }
            set { _key = value; }
        }

        /// <summary>
        /// 元素的Value
        /// </summary>
        public TVALUE Value
        {
            get { return _value; }
            set { _value = value; }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CommDicItemEx()
        {
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CommDicItemEx(TKEY key, TVALUE value)
        {
            // Both go through the property setters, which store the arguments unchecked, so null
            // keys and values are kept as given.
            this.Key = key;
            this.Value = value;
        }
    }
}
