using System;
using System.Xml.Serialization;
using App.Models;

namespace TorlaLia.CommLibrary.Entity
{
    [Serializable]
    public abstract class BaseObject : IVersionedItem, ICloneable
    {
        private long _UID;
        /// <summary>
        /// XmlSerializer writes Revision as an attribute named UID.
        /// </summary>
        [XmlAttribute(AttributeName = "UID")]
        public long Revision
        {
            get { return this._UID; }
            set { this._UID = value; }
        }

        /// <summary>
        /// The UID under the name the sync and schedule code reads it by.
        /// </summary>
        [XmlIgnore]
        public long Int64_0
        {
            get { return this._UID; }
            set { this._UID = value; }
        }

        #region ICloneable 成員

        /// <summary>
        /// Reachable only through ICloneable. The copy is shallow, so reference fields are shared
        /// with the original.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion

    }
}
