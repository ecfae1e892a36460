using System;
using System.Collections.Generic;
using App.Models;

namespace TorlaLia.CommLibrary.Entity
{
    /// <summary>
    /// 业务数据集合标记接口
    /// </summary>
    public interface IEntityCollection<T>
    {
    }

    /// <summary>
    /// 带标识生成器的业务数据集合: Items holds the entities, IDENTITY the last UID handed out.
    /// </summary>
    [Serializable]
    public abstract class BaseIdeList<T> : IEntityCollection<T> where T : IVersionedItem
    {
        private long _identity;
        private List<T> _items = new List<T>();

        public long IDENTITY { get { return _identity; } set { _identity = value; } }

        public List<T> Items
        {
            get { return _items; }
            set { _items = value ?? new List<T>(); }
        }
    }
}
