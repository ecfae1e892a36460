using System;

namespace TorlaLia.SyncNavigator.ServerLib.DynamicService.ReadProjectFrom
{
    /// <summary>
    /// One row of the SYNCPROJECT table: OwnerID 1 marks a queued project, 0 a picked-up one, -1 one that failed.
    /// </summary>
    [Serializable]
    public class BaseItem
    {
        private long _UID;
        public long UID
        {
            get { return this._UID; }
            set { this._UID = value; }
        }

        private long _OwnerID;
        public long OwnerID
        {
            get { return this._OwnerID; }
            set { this._OwnerID = value; }
        }

        private DateTime _UpdateTime = DateTime.Now;
        public DateTime UpdateTime
        {
            get { return this._UpdateTime; }
            set { this._UpdateTime = value; }
        }

        /// <summary>
        /// The project's XML, in the form the project store writes.
        /// </summary>
        private string _UserContent;
        public string UserContent
        {
            get { return this._UserContent; }
            set { this._UserContent = value; }
        }
    }
}
