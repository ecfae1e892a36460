/*
 * Describes one column of a table, adding to the inherited table name its type, key, size,
 * nullability, default and auto-increment details. Two helpers turn precision, scale or a single
 * number into text for SQL type declarations, and ResetPartInfo clears the size and converted-type
 * details so they can be filled in again.
 */
using System;

namespace TorlaLia.DataConnector.DBSchema.Entity
{
    [Serializable]
    public class DBColumnInfo : DBBaseInfo
    {
        /// <summary>
        /// Values stored in IsSigined. A value of 0 matches neither constant.
        /// </summary>
        public const byte IS_SIGNED = 1;
        public const byte IS_UNSIGNED = 2;

        #region property

        private string _columnName;
        public string ColumnName
        {
            get { return this._columnName; }
            set { this._columnName = value; }
        }

        private string _columnType;
        public string ColumnType
        {
            get { return this._columnType; }
            set { this._columnType = value; }
        }

        /// <summary>
        /// Cleared by ResetPartInfo together with the size fields, unlike ColumnType, which it sits
        /// beside.
        /// </summary>
        private string _columnType_Converted;
        public string ColumnType_Converted
        {
            get { return this._columnType_Converted; }
            set { this._columnType_Converted = value; }
        }

        private string _columnTypeDisplay;
        public string ColumnTypeDisplay
        {
            get { return this._columnTypeDisplay; }
            set { this._columnTypeDisplay = value; }
        }

        private bool _isPrimaryKey;
        public bool IsPrimaryKey
        {
            get { return this._isPrimaryKey; }
            set { this._isPrimaryKey = value; }
        }

        /// <summary>
        /// Null means no length is known. ResetPartInfo sets this back to null.
        /// </summary>
        private long? _columnMaxLen;
        public long? ColumnMaxLen
        {
            get { return this._columnMaxLen; }
            set { this._columnMaxLen = value; }
        }

        private int? _columnPrecision;
        public int? ColumnPrecision
        {
            get { return this._columnPrecision; }
            set { this._columnPrecision = value; }
        }

        private int? _columnScale;
        public int? ColumnScale
        {
            get { return this._columnScale; }
            set { this._columnScale = value; }
        }

        private bool _columnNullable;
        public bool ColumnNullable
        {
            get { return this._columnNullable; }
            set { this._columnNullable = value; }
        }

        private string _description;
        public string Description
        {
            get { return this._description; }
            set { this._description = value; }
        }

        private string _defaultValue;
        public string DefaultValue
        {
            get { return this._defaultValue; }
            set { this._defaultValue = value; }
        }

        private string _appendData;
        public string AppendData
        {
            get { return this._appendData; }
            set { this._appendData = value; }
        }


        /// <summary>
        /// IS_SIGNED：Signed / IS_UNSIGNED：Unsigned
        /// </summary>
        public byte IsSigined { get; set; }

        /// <summary>
        /// Holds the column's seed and step when it is an auto-increment column.
        /// </summary>
        private DBColumnInfo_AutoIncrement _autoIncrement;
        public DBColumnInfo_AutoIncrement AutoIncrement
        {
            get { return this._autoIncrement; }
            set { this._autoIncrement = value; }
        }


        private string _extraData;
        public string ExtraData
        {
            get { return this._extraData; }
            set { this._extraData = value; }
        }

        #endregion

        /// <summary>
        /// Builds the inside of a precision/scale clause without parentheses. Precision 10 with
        /// scale 2 gives "10,2". Precision 10 with a null or zero scale gives "10", because the
        /// null argument prints as empty. A null or zero precision returns null whatever the scale
        /// is.
        /// </summary>
        public string ToSQLPercisionSacle()
        {
            if (this.ColumnPrecision != null && this.ColumnPrecision != 0)
            {
                return string.Format("{0}{1}", this.ColumnPrecision, ((this.ColumnScale != null && this.ColumnScale != 0) ? "," + this.ColumnScale : null));
            }
            else
                return null;
        }

        /// <summary>
        /// Clears length, precision, scale and converted type. Name, original type, key,
        /// nullability, default value and auto-increment settings stay as they are.
        /// </summary>
        public void ResetPartInfo()
        {
            this.ColumnMaxLen = null;
            this.ColumnPrecision = null;
            this.ColumnScale = null;
            this.ColumnType_Converted = null;
        }

        /// <summary>
        /// Wraps a non-zero number in parentheses: 255 gives "(255)". Null or 0 gives null. The
        /// number is formatted with the current culture, so a fractional value may print with a
        /// comma instead of a point.
        /// </summary>
        public static string FormatSingleObject(double? A)
        {
            if (A != null && A.Value != 0)
            {
                return string.Format("({0})", A);
            }
            else
                return null;
        }
    }
}
