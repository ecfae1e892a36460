using System;
using System.Collections.Generic;
using App.Models;
#if !CLR20
#endif
using System.Xml.Schema;
using System.Xml.Serialization;
using TorlaLia.CommLibrary.Entity;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Microsoft.CSharp;

namespace TorlaLia.CommLibrary.Entity
{
    #region *数据集*

    /// <summary>
    /// *业务数据集基础抽象类*
    /// </summary>
    [Serializable]
    public abstract class BaseColl<T> : List<T>, IEnumerable, ICollection<T>, IList<T>, IEntityCollection<T>
    {
        public BaseColl()
            : base()
        {
        }
        public BaseColl(IEnumerable<T> collection)
            : base(collection)
        {
        }
    }
    #endregion
}
