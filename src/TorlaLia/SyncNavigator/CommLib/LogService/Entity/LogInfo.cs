/*
 * Records one log entry: its level, kind, event and source IDs, two sets of text lines and the
 * time it was recorded. Through BaseObject it also gets a UID, which is written as an XML
 * attribute, and a memberwise Clone. That clone is shallow, so a cloned entry shares the same
 * Datas and Datas2 arrays as the entry it was copied from.
 */
using System;
using System.Xml.Serialization;
using TorlaLia.CommLibrary.Entity;
using System.ComponentModel;

namespace TorlaLia.SyncNavigator.CommLib.LogService.Entity
{
    /// <summary>
    /// Log 記錄資訊
    /// </summary>
    [Serializable]
    public class LogInfo : BaseObject
    {
        /// <summary>
        /// The initial value matches the DefaultValue attribute. Because of this, XmlSerializer
        /// leaves the element out when the level was never changed.
        /// </summary>
        private LogLevel _level = LogLevel.LEVEL_2;
        /// <summary>
        /// 層次
        /// </summary>
        [DefaultValue(LogLevel.LEVEL_2)]
        public LogLevel Level
        {
            get { return this._level; }
            set { this._level = value; }
        }

        /// <summary>
        /// The same pairing as Level: Info is both the starting value and the declared default, so
        /// an unchanged value is not serialized.
        /// </summary>
        private LogType _type = LogType.Info;
        /// <summary>
        /// 記錄類型
        /// </summary>
        [DefaultValue(LogType.Info)]
        public LogType Type
        {
            get { return this._type; }
            set { this._type = value; }
        }



        private int _eventID;
        /// <summary>
        /// 事件ID：API定義
        /// </summary>
        public int EventID
        {
            get { return this._eventID; }
            set { this._eventID = value; }
        }

        private long _sourceID;
        /// <summary>
        /// 事件來源ID：各類API物件資訊
        /// </summary>
        public long SourceID
        {
            get { return this._sourceID; }
            set { this._sourceID = value; }
        }

        /// <summary>
        /// The array is stored and returned as the same reference, so changing an element outside
        /// the object also changes this entry.
        /// </summary>
        private string[] _datas;

        /// <summary>
        /// 顯示內文：列表欄位連動
        /// </summary>
        public string[] Datas
        {
            get { return this._datas; }
            set { this._datas = value; }
        }

        private string[] _datas2;

        /// <summary>
        /// 描述內文：詳細事件描述
        /// </summary>
        public string[] Datas2
        {
            get { return this._datas2; }
            set { this._datas2 = value; }
        }

        /// <summary>
        /// The time is not filled in automatically. It stays DateTime.MinValue until someone sets
        /// it.
        /// </summary>
        private DateTime _entryTime;
        /// <summary>
        /// 記錄時間
        /// </summary>
        public DateTime EntryTime
        {
            get { return this._entryTime; }
            set { this._entryTime = value; }
        }

    }
}
