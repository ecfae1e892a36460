/*
 * Supplies the SQL Server pieces a DatabaseDialect needs to sync a table. It recognizes the
 * change-tracking (mask) column, formats literal bounds, and builds DDL, range queries, deletes
 * and parameterized key lookups as T-SQL text. Several range builders branch on TargetMode:
 * Incremental compares the mask as BIGINT, Merge compares it as datetime against date literals
 * from Cmd_FormatDateTimeValue, and any other mode throws NotImplementedException. The statements
 * read base-class state set elsewhere: mstr_TableFullName names the table, mstr_MaskColumnName the
 * range column, and mstr_ColumnFullName, when non-null, adds a condition joined with AND or WHERE.
 * Merge-mode date conversion works only when PeerTable.SourceVersion is MySql.
 */
using TorlaLia.DataConnector;
using TorlaLia.DataConnector.DBSchema.Entity;
using App.DataAccess;
using ns29;
using App.Models;
using App.Modes;
using App.SyncOptions;
using App.SyncServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DataConnector.SqlServer
{
	internal class SqlServerDialect : DatabaseDialect
	{
		/// <summary>
		/// Returned by ValueType; assigned once in the static constructor at the end of the class.
		/// </summary>
		private static readonly Type byteArrayType;

		public override bool IsEnabled
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// A SQL Server timestamp has a fixed 8-byte width, so DEFAULT_SOURCE_MASK_FIELD_TYPE_SIZE
		/// gives no size for it.
		/// </summary>
		protected override string DEFAULT_SOURCE_MASK_FIELD_TYPE
		{
			get
			{
				return "timestamp";
			}
		}

		protected override long? DEFAULT_SOURCE_MASK_FIELD_TYPE_SIZE
		{
			get
			{
				return null;
			}
		}

		public SqlServerDialect(IDatabaseConnector connector, System.Threading.CancellationTokenSource cancel) : base(connector, cancel)
		{
		}

		/// <summary>
		/// SET NOCOUNT ON stops SQL Server from sending a row-count message for each statement in
		/// the batch.
		/// </summary>
		protected override string BuildFastSetInit()
		{
			return "SET NOCOUNT ON;";
		}

		/// <summary>
		/// With timestampOnly, only a column typed timestamp qualifies. Otherwise bigint and binary
		/// of length 8 also qualify, the latter matching a timestamp's 8-byte width. A null
		/// ColumnType never qualifies. Example: binary with ColumnMaxLen 16 gives false in both
		/// cases.
		/// </summary>
		protected override bool IsTimestampColumn(DBColumnInfo column, bool timestampOnly)
		{
			if (timestampOnly)
			{
				string columnType;
				if ((columnType = column.ColumnType) != null && columnType == "timestamp")
				{
					return true;
				}
			}
			else
			{
				string columnType;
				if ((columnType = column.ColumnType) != null)
				{
					if (columnType == "timestamp" || columnType == "bigint")
					{
						return true;
					}
					if (columnType == "binary" && column.ColumnMaxLen == 8L)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Gives null for every offset, so no time-zone command text is produced for this dialect.
		/// </summary>
		protected override string GetTimeZoneSetCommand(TimeSpan value)
		{
			return null;
		}

		/// <summary>
		/// The accepted types follow TargetMode and agree with DEFAULT_DEST_MASK_FIELD_TYPE.
		/// Incremental accepts bigint or binary of length 8, and Merge accepts only datetime. Other
		/// modes throw, so TargetMode must be one of these two before this is called.
		/// </summary>
		protected override bool IsMaskColumn(DBColumnInfo column)
		{
			SyncMode mode = TargetMode;
			switch (mode)
			{
				case SyncMode.Incremental:
				{
					string columnType;
					if ((columnType = column.ColumnType) != null)
					{
						if (columnType == "binary")
						{
							if (column.ColumnMaxLen == 8L)
							{
								return true;
							}
						}
						else if (columnType == "bigint")
						{
							return true;
						}
					}
					return false;
				}
				case SyncMode.Merge:
				{
					string columnType;
					if ((columnType = column.ColumnType) != null && columnType == "datetime")
					{
						return true;
					}
					return false;
				}
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Incremental yields binary, which with the size 8 below is a type IsMaskColumn accepts.
		/// Merge yields datetime with no size.
		/// </summary>
		protected override string DEFAULT_DEST_MASK_FIELD_TYPE
		{
			get
			{
				switch (TargetMode)
				{
				case SyncMode.Incremental:
					return "binary";
				case SyncMode.Merge:
					return "datetime";
				default:
					throw new NotImplementedException();
				}
			}
		}

		protected override long? DEFAULT_DEST_MASK_FIELD_TYPE_SIZE
		{
			get
			{
				switch (TargetMode)
				{
				case SyncMode.Incremental:
					return 8L;
				case SyncMode.Merge:
					return null;
				default:
					throw new NotImplementedException();
				}
			}
		}

		/// <summary>
		/// Both modes use binary of size 4. This is the width GetEqualityCondition converts values
		/// to with CONVERT(BINARY(4), ...).
		/// </summary>
		protected override string DEFAULT_SOURCE_MUSID_FIELD_TYPE
		{
			get
			{
				switch (TargetMode)
				{
				case SyncMode.Incremental:
				case SyncMode.Merge:
					return "binary";
				default:
					throw new NotImplementedException();
				}
			}
		}

		protected override long? DEFAULT_SOURCE_MUSID_FIELD_TYPE_SIZE
		{
			get
			{
				switch (TargetMode)
				{
				case SyncMode.Incremental:
				case SyncMode.Merge:
					return 4L;
				default:
					throw new NotImplementedException();
				}
			}
		}

		public override Type ValueType
		{
			get
			{
				return byteArrayType;
			}
		}

		public override SyncMode DefaultSyncMode
		{
			get
			{
				return SyncMode.Incremental;
			}
		}

		/// <summary>
		/// Computes a DateTime from input and dateTime_0 through DateTimeConverter.smethod_11, then
		/// renders it as a literal with Connector.FormatDate. Any source version other than MySql
		/// throws before conversion. Merge-mode queries use this for both BETWEEN bounds.
		/// </summary>
		protected override string Cmd_FormatDateTimeValue(long input)
		{
			DBVersion subVer = PeerTable.SourceVersion;
			if (subVer != DBVersion.MySql)
			{
				throw new NotImplementedException();
			}
			DateTime t = DateTimeConverter.smethod_11(input, dateTime_0);
			return Connector.FormatDate(t);
		}

		/// <summary>
		/// Works in the opposite direction from Cmd_FormatDateTimeValue, with the same MySql-only
		/// restriction. The long comes from DateTimeConverter.smethod_10 applied to input and
		/// dateTime_0.
		/// </summary>
		protected override long Cmd_FormatDateTimeToInt64(DateTime input)
		{
			DBVersion subVer = PeerTable.SourceVersion;
			if (subVer != DBVersion.MySql)
			{
				throw new NotImplementedException();
			}
			long num = DateTimeConverter.smethod_10(input, dateTime_0);
			return num;
		}

		/// <summary>
		/// Example: 1234 gives CONVERT(TIMESTAMP,CAST(1234 AS BIGINT)). GetSelectRangeSql and the
		/// useTimestamp branch of GetSelectOrderedSql use the same bound form.
		/// </summary>
		public override string FormatTimestampFromInt64(long value)
		{
			return string.Concat("CONVERT(TIMESTAMP,CAST(", value, " AS BIGINT))");
		}

		/// <summary>
		/// Incremental example: 42 gives CONVERT(BIGINT,42). Merge wraps the literal from
		/// Cmd_FormatDateTimeValue in CONVERT(datetime,...), so it carries that method's MySql-only
		/// restriction.
		/// </summary>
		public override string FormatIntegerValue(long value)
		{
			switch (TargetMode)
			{
			case SyncMode.Incremental:
				return string.Concat("CONVERT(BIGINT,", value, ")");
			case SyncMode.Merge:
				return "CONVERT(datetime," + this.Cmd_FormatDateTimeValue(value) + ")";
			default:
				throw new NotImplementedException();
			}
		}

		protected override string IdentityInsertStatement(bool enable)
		{
			// Example: enable true gives SET IDENTITY_INSERT <table> ON ;, which permits explicit
			// values in an identity column until the matching OFF. SQL Server allows this for only
			// one table per session at a time.
			return "SET IDENTITY_INSERT " + this.mstr_TableFullName + (enable ? " ON " : " OFF ") + ";";
		}

		/// <summary>
		/// Adds a rough size per column. Char, varchar, nchar, nvarchar, binary and varbinary count
		/// their ColumnMaxLen, or 8000 when the length is missing or below 1. Every other type,
		/// including a null ColumnType, counts 10. Example: varchar(50), an nvarchar with length -1
		/// and an int give 50 + 8000 + 10 = 8060. A null or empty column list gives 0.
		/// </summary>
		public override float EstimateRowSize()
		{
			float num = 0f;
			if (this.TableColumns != null && this.TableColumns.Count > 0)
			{
				foreach (DBColumnInfo current in this.TableColumns)
				{
					string columnType;
					if ((columnType = current.ColumnType) != null)
					{
						if (columnType == "char" || columnType == "varchar" || columnType == "nchar" || columnType == "nvarchar" || columnType == "binary" || columnType == "varbinary")
						{
							num += (float)((current.ColumnMaxLen == null || current.ColumnMaxLen < 1L) ? 8000L : current.ColumnMaxLen.Value);
							continue;
						}
					}
					num += 10f;
				}
			}
			return num;
		}

		/// <summary>Есть ли запись типа IMAGE в данных таблицы</summary>
		public override bool HasLargeColumns()
		{
			// Returns true at the first column typed image. A null or empty TableColumns gives
			// false.
			if (this.TableColumns != null && this.TableColumns.Count > 0)
			{
				foreach (DBColumnInfo current in this.TableColumns)
				{
					string columnType;
					if ((columnType = current.ColumnType) != null && columnType == "image")
					{
						return true;
					}
				}
			}
			return false;
		}

		public override object BoxUInt32(uint value)
		{
			return UnsignedValueHelper.smethod_0(value);
		}

		/// <summary>Специальная обработка при конвертации структуры</summary>
		protected override void ConvertTableStruct_ConvStruct_NotFoundItem(string fromSubVer, string toSubVer, DBColumnInfo c, string findType)
		{
			// toSubVer is compared to the string form of DBVersion.MySql, so it must hold exactly
			// that text. Toward MySql, an unmapped uniqueidentifier becomes char(38), long enough
			// for a GUID written with braces, after ResetPartInfo is called. Every other case
			// falls back to the base handling.
			if (toSubVer == (DBVersion.MySql + ""))
			{
				if (findType == "uniqueidentifier")
				{
					c.ResetPartInfo();
					c.ColumnType = "char";
					c.ColumnMaxLen = 38L;
					return;
				}
			}
			base.ConvertTableStruct_ConvStruct_NotFoundItem(fromSubVer, toSubVer, c, findType);
		}

		/// <summary>Конвертация по нативному типу</summary>
		protected override void ConvertTableStruct_CheckNativeDatabase(DBVersion fromVersion, object fromSub, DBVersion toVersion, object toSub, DBColumnInfo c)
		{
			// The base conversion runs first. Then, for MySql targets, a varbinary column left
			// without a length gets length 1, since MySQL's VARBINARY requires a length.
			base.ConvertTableStruct_CheckNativeDatabase(fromVersion, fromSub, toVersion, toSub, c);
			if (toVersion == DBVersion.MySql)
			{
				if (c.ColumnType == "varbinary")
				{
					if (c.ColumnMaxLen == null)
					{
						c.ColumnMaxLen = 1L;
					}
				}
			}
		}

		protected override string GetEmptySelectSql()
		{
			// TOP 0 returns the column layout without rows. WHERE is always emitted, so mstr_ColumnFullName
			// must hold a condition here.
			return string.Format("select top 0 * from {0} where {1}", this.mstr_TableFullName, this.mstr_ColumnFullName);
		}

		protected override string GetAddPrimaryKeyColumnSql(string columnName, out DBColumnInfo column)
		{
			// SQL Server allows one primary key per table, so this fails if mstr_TableFullName already has
			// one. The out column describes the added identity column.
			string statement = string.Format("ALTER TABLE {0} ADD {1} INT NOT NULL IDENTITY (1, 1)  PRIMARY KEY;", this.mstr_TableFullName, this._connector.EscapeName(columnName));
			// Only name, type and the primary-key flag are set on the returned description.
			column = new DBColumnInfo();
			column.ColumnName = columnName;
			column.ColumnType = "int";
			column.IsPrimaryKey = true;
			return statement;
		}

		/// <summary>
		/// Writes one comma-separated definition per column into definitions and collects escaped
		/// key-column names into primaryKeys in column order. A comma goes before a key name only
		/// when primaryKeys already holds text. The flag passed to
		/// ColumnDefinitionBuilder.smethod_0 is true only when keyFlag is false and the column is
		/// either not a key or addingColumns is set. Example: with keyFlag and addingColumns both
		/// false, a key column gets false and a non-key column gets true.
		/// </summary>
		protected override void AppendColumnDefinitions(DBColumnInfoColl columns, StringBuilder definitions, StringBuilder primaryKeys, bool keyFlag, bool addingColumns)
		{
			for (int i = 0; i < columns.Count; i++)
			{
				DBColumnInfo column = columns[i];
				if (i > 0)
				{
					definitions.Append(",");
				}
				if (column.IsPrimaryKey)
				{
					if (primaryKeys.Length > 0)
					{
						primaryKeys.Append(",");
					}
					primaryKeys.Append(this._connector.EscapeName(column.ColumnName));
				}
				definitions.AppendLine(ColumnDefinitionBuilder.smethod_0(column, (!column.IsPrimaryKey || addingColumns) && !keyFlag));
			}
		}

		/// <summary>
		/// With unique false, the {3} slot is empty and leaves a double space, which SQL Server
		/// accepts.
		/// </summary>
		protected override QueryCommand BuildCreateIndex(string columnName, string indexName, bool unique, bool clustered, bool ascending)
		{
			// Example: unique, clustered and ascending give CREATE UNIQUE CLUSTERED INDEX ix ON
			// mstr_TableFullName (col ASC), with escaped names.
			string statement = string.Format("CREATE {3} {4} INDEX {1} ON {0} ({2} {5}) ", new object[]
			{
				this.mstr_TableFullName,
				this._connector.EscapeName(indexName),
				this._connector.EscapeName(columnName),
				unique ? "UNIQUE" : "",
				clustered ? "CLUSTERED" : "NONCLUSTERED",
				ascending ? "ASC" : "DESC"
			});
			return this._connector.CreateCommand(statement, false);
		}

		/// <summary>
		/// Only the definitions are used. Key names gathered into the second builder are dropped,
		/// so this ALTER TABLE ADD adds no key constraint, and keyFlag is passed as false.
		/// </summary>
		protected override string GetAddColumnsSql(DBColumnInfoColl columns, bool addingColumns)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(string.Format("ALTER TABLE {0} ADD ", this.mstr_TableFullName));
			this.AppendColumnDefinitions(columns, stringBuilder, new StringBuilder(), false, addingColumns);
			return stringBuilder.ToString();
		}

		protected override QueryCommand AddColumnCommand(DBColumnInfo column, bool nullableFlag)
		{
			// Adds one column. The definition flag is the negation of nullableFlag.
			string statement = string.Format("ALTER TABLE {0} ADD {1}", this.mstr_TableFullName, ColumnDefinitionBuilder.smethod_0(column, !nullableFlag));
			return this._connector.CreateCommand(statement, false);
		}

		/// <summary>
		/// Column definitions are built with keyFlag first. If any column is a primary key, a
		/// clustered PRIMARY KEY constraint listing those columns in column order is added before
		/// the closing parenthesis.
		/// </summary>
		protected override string GetCreateTableSql(DBColumnInfoColl columns, string tableName, bool keyFlag)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("CREATE TABLE " + this.mstr_TableFullName + " (");
			StringBuilder definitions = new StringBuilder();
			StringBuilder primaryKeys = new StringBuilder();
			this.AppendColumnDefinitions(columns, definitions, primaryKeys, keyFlag, false);
			if (primaryKeys.Length > 0)
			{
				// The constraint name is PK_ followed by the text from
				// StringHelper.smethod_4(null, false), escaped by the connector.
				string constraint = string.Format("CONSTRAINT {0} PRIMARY KEY  CLUSTERED ({1})", this._connector.EscapeName("PK_" + StringHelper.smethod_4(null, false)), primaryKeys.ToString());
				definitions.Append(",");
				definitions.AppendLine(constraint);
			}
			stringBuilder.Append(definitions.ToString());
			stringBuilder.Append(")");
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Returns an empty string when there are no index names, even if hints are given.
		/// Otherwise the joined names become INDEX(...), and that text and the comma-joined hints
		/// are joined with a comma inside WITH(...).
		/// </summary>
		protected override string BuildTableHints(List<string> indexNames, string[] hints)
		{
			if (indexNames == null || indexNames.Count == 0)
			{
				return "";
			}
			string hintText = StringHelper.smethod_16(hints, ",", null, null, true);
			string text = this._connector.JoinNames(indexNames);
			if (!string.IsNullOrEmpty(text))
			{
				text = "INDEX(" + text + ")";
			}
			return "WITH(" + StringHelper.smethod_16(new string[]
			{
				text,
				hintText
			}, ",", null, null, true) + ")";
		}

		/// <summary>
		/// Returns the minimum, maximum and count of mask values in the inclusive range
		/// minValue..maxValue. Incremental converts the mask and the bounds to BIGINT so timestamp
		/// or binary(8) values compare numerically. Merge compares datetime values against date
		/// literals and returns MIN and MAX unconverted.
		/// </summary>
		protected override string GetMinMaxCountSql(long minValue, long maxValue)
		{
			string query = null;
			SyncMode mode = TargetMode;
			object lowValue;
			object highValue;
			switch (mode)
			{
			case SyncMode.Incremental:
				query = "SELECT CONVERT(BIGINT,MIN({1})) a,CONVERT(BIGINT,MAX({1})) b,COUNT(*) c FROM {0} {2} WHERE {1} BETWEEN CONVERT(BIGINT,{3}) AND CONVERT(BIGINT,{4}) {5}";
				lowValue = minValue;
				highValue = maxValue;
				break;
			case SyncMode.Merge:
				query = "SELECT MIN({1}) a,MAX({1}) b,COUNT(*) c FROM {0} {2} WHERE {1} BETWEEN {3} AND {4} {5}";
				lowValue = this.Cmd_FormatDateTimeValue(minValue);
				highValue = this.Cmd_FormatDateTimeValue(maxValue);
				break;
			default:
				throw new NotImplementedException();
			}
			// Placeholders: {0} table, {1} mask column, {2} the Cmd_ForChkpt(true) text after the
			// table, {3} and {4} bounds, {5} the optional AND condition. A null argument formats
			// as empty text.
			query = string.Format(query, new object[]
			{
				this.mstr_TableFullName,
				this.mstr_MaskColumnName,
				this.Cmd_ForChkpt(true),
				lowValue,
				highValue,
				(this.mstr_ColumnFullName == null) ? null : (" AND " + this.mstr_ColumnFullName)
			});
			return query;
		}

		/// <summary>
		/// There is no range and no TargetMode branch. The mask is always converted to BIGINT, and
		/// mstr_ColumnFullName, when set, becomes the only WHERE condition.
		/// </summary>
		protected override string GetMinMaxSql()
		{
			string query = "SELECT CONVERT(BIGINT,MIN({1})) a,CONVERT(BIGINT,MAX({1})) b,COUNT(*) c FROM {0} {2} {3}";
			query = string.Format(query, new object[]
			{
				this.mstr_TableFullName,
				this.mstr_MaskColumnName,
				this.Cmd_ForChkpt(true),
				(this.mstr_ColumnFullName == null) ? null : (" where " + this.mstr_ColumnFullName)
			});
			return query;
		}

		/// <summary>
		/// The inner query takes the first top mask values in ascending order within the BIGINT
		/// range, and the outer query returns their highest value and their count. Example: top
		/// 1000 with 2500 matching rows gives m2 as the 1000th smallest value and c = 1000. BIGINT
		/// is used regardless of TargetMode.
		/// </summary>
		protected override string GetTopNMaxSql(long minValue, int top, long maxValue)
		{
			string query = "SELECT CONVERT(BIGINT,MAX(a)) m2,COUNT(*) c FROM (SELECT TOP {1} {0} a FROM {2} {3} WHERE {0} BETWEEN CONVERT(BIGINT,{4}) AND CONVERT(BIGINT,{5}) {6} ORDER BY {0}) TAB_1";
			query = string.Format(query, new object[]
			{
				this.mstr_MaskColumnName,
				top,
				this.mstr_TableFullName,
				this.Cmd_ForChkpt(true),
				minValue,
				maxValue,
				(this.mstr_ColumnFullName == null) ? null : (" AND " + this.mstr_ColumnFullName)
			});
			return query;
		}

		/// <summary>
		/// Uses the same range and TargetMode handling as GetMinMaxCountSql but returns only the
		/// maximum and the count.
		/// </summary>
		protected override string GetMaxCountSql(long minValue, long maxValue, long limit)
		{
			string query = null;
			SyncMode mode = TargetMode;
			object lowValue;
			object highValue;
			switch (mode)
			{
			case SyncMode.Incremental:
				query = "SELECT CONVERT(BIGINT,MAX({0})) b,COUNT(*) c FROM {2} {3} WHERE {0} BETWEEN CONVERT(BIGINT,{4}) AND CONVERT(BIGINT,{5}) {6}";
				lowValue = minValue;
				highValue = maxValue;
				break;
			case SyncMode.Merge:
				query = "SELECT MAX({0}) b,COUNT(*) c FROM {2} {3} WHERE {0} BETWEEN {4} AND {5} {6}";
				lowValue = this.Cmd_FormatDateTimeValue(minValue);
				highValue = this.Cmd_FormatDateTimeValue(maxValue);
				break;
			default:
				throw new NotImplementedException();
			}
			query = string.Format(query, new object[]
			{
				this.mstr_MaskColumnName,
				0,
				this.mstr_TableFullName,
				this.Cmd_ForChkpt(true),
				lowValue,
				highValue,
				(this.mstr_ColumnFullName == null) ? null : (" AND " + this.mstr_ColumnFullName)
			});
			return query;
		}

		/// <summary>
		/// inside true deletes rows whose mask lies within the inclusive range, and false adds NOT
		/// to delete rows outside it. A NULL mask matches neither form, so only GetDeleteNullSql
		/// removes such rows.
		/// </summary>
		protected override string GetDeleteRangeSql(long minValue, long maxValue, bool inside)
		{
			string query = null;
			SyncMode mode = TargetMode;
			object lowValue;
			object highValue;
			switch (mode)
			{
			case SyncMode.Incremental:
				query = "DELETE FROM {0} WHERE {1} {2} BETWEEN CONVERT(BIGINT,{3}) AND CONVERT(BIGINT,{4}) {5}";
				lowValue = minValue;
				highValue = maxValue;
				break;
			case SyncMode.Merge:
				query = "DELETE FROM {0} WHERE {1} {2} BETWEEN {3} AND {4} {5}";
				lowValue = this.Cmd_FormatDateTimeValue(minValue);
				highValue = this.Cmd_FormatDateTimeValue(maxValue);
				break;
			default:
				throw new NotImplementedException();
			}
			query = string.Format(query, new object[]
			{
				this.mstr_TableFullName,
				this.mstr_MaskColumnName,
				inside ? "" : "NOT",
				lowValue,
				highValue,
				(this.mstr_ColumnFullName == null) ? null : (" AND " + this.mstr_ColumnFullName)
			});
			return query;
		}

		/// <summary>
		/// Deletes rows within the FIRST_TIME..LAST_TIME range whose mask is also listed in
		/// range.MUSID_COER. Incremental compares the range ends as BIGINT, and Merge formats them
		/// as date literals.
		/// </summary>
		protected override string GetDeleteRangeInSql(FilterSet.RangeFilter range)
		{
			string query = null;
			SyncMode mode = TargetMode;
			object lowValue;
			object highValue;
			switch (mode)
			{
			case SyncMode.Incremental:
				// range.MUSID_COER is inserted verbatim into IN (...) and must hold at least one
				// value.
				query = "DELETE FROM {0} WHERE {1} BETWEEN CONVERT(BIGINT,{2}) AND CONVERT(BIGINT,{3}) AND {1} IN ({4}) {5}";
				lowValue = range.FIRST_TIME;
				highValue = range.LAST_TIME;
				break;
			case SyncMode.Merge:
				query = "DELETE FROM {0} WHERE {1} BETWEEN {2} AND {3} AND {1} IN ({4}) {5}";
				lowValue = this.Cmd_FormatDateTimeValue(range.FIRST_TIME);
				highValue = this.Cmd_FormatDateTimeValue(range.LAST_TIME);
				break;
			default:
				throw new NotImplementedException();
			}
			query = string.Format(query, new object[]
			{
				this.mstr_TableFullName,
				this.mstr_MaskColumnName,
				lowValue,
				highValue,
				range.MUSID_COER,
				(this.mstr_ColumnFullName == null) ? null : (" AND " + this.mstr_ColumnFullName)
			});
			return query;
		}

		protected override string GetDeleteNullSql()
		{
			string query = string.Format("DELETE FROM {0} WHERE {1} IS NULL {2}", this.mstr_TableFullName, this.mstr_MaskColumnName, (this.mstr_ColumnFullName == null) ? null : (" AND " + this.mstr_ColumnFullName));
			return query;
		}

		/// <summary>
		/// Each row starts with the mask, followed by extraColumns when non-empty, and rows are
		/// ordered by the mask. Row reads pass false to Cmd_ForChkpt, while the aggregate queries
		/// pass true. In Merge mode the first column is the seconds from dateTime_0 to the mask
		/// date, by DATEDIFF with ss, so a mask one minute after dateTime_0 yields 60, and only a
		/// MySql source is supported.
		/// </summary>
		protected override string GetSelectOrderedSql(long minValue, long maxValue, string extraColumns, bool useTimestamp)
		{
			string query = null;
			object lowValue;
			object highValue;
			if (useTimestamp)
			{
				// When useTimestamp is set, TargetMode is not consulted and bounds are always
				// compared as timestamps.
				query = "SELECT CONVERT(BIGINT,{0}) {5} FROM {1} {2} WHERE {0} BETWEEN CONVERT(TIMESTAMP,CAST({3} AS BIGINT)) AND CONVERT(TIMESTAMP,CAST({4} AS BIGINT)) {6} ORDER BY {0}";
				lowValue = minValue;
				highValue = maxValue;
			}
			else
			{
				switch (TargetMode)
				{
				case SyncMode.Incremental:
					query = "SELECT CONVERT(BIGINT,{0}) {5} FROM {1} {2} WHERE {0} BETWEEN CONVERT(BIGINT,{3}) AND CONVERT(BIGINT,{4}) {6} ORDER BY {0}";
					lowValue = minValue;
					highValue = maxValue;
					break;
				case SyncMode.Merge:
					if (PeerTable.SourceVersion != DBVersion.MySql)
					{
						throw new NotImplementedException();
					}
					query = "SELECT CONVERT(BIGINT,DATEDIFF(ss," + Connector.FormatDate(this.dateTime_0) + ",{0})) {5} FROM {1} {2} WHERE {0} BETWEEN {3} AND {4} {6} ORDER BY {0}";
					lowValue = this.Cmd_FormatDateTimeValue(minValue);
					highValue = this.Cmd_FormatDateTimeValue(maxValue);
					break;
				default:
					throw new NotImplementedException();
				}
			}
			return string.Format(query, new object[]
			{
				this.mstr_MaskColumnName,
				this.mstr_TableFullName,
				this.Cmd_ForChkpt(false),
				lowValue,
				highValue,
				string.IsNullOrEmpty(extraColumns) ? null : ("," + extraColumns),
				(this.mstr_ColumnFullName == null) ? null : (" AND " + this.mstr_ColumnFullName)
			});
		}

		/// <summary>
		/// Bounds are always compared as timestamps, whatever TargetMode is. A null columns selects
		/// *.
		/// </summary>
		protected override string GetSelectRangeSql(string columns, long minValue, long maxValue)
		{
			string query = "SELECT {0} FROM {1} {2} WHERE {3} BETWEEN CONVERT(TIMESTAMP,CAST({4} AS BIGINT)) AND CONVERT(TIMESTAMP,CAST({5} AS BIGINT)) {6}";
			query = string.Format(query, new object[]
			{
				(columns == null) ? "*" : columns,
				this.mstr_TableFullName,
				this.Cmd_ForChkpt(false),
				this.mstr_MaskColumnName,
				minValue,
				maxValue,
				(this.mstr_ColumnFullName == null) ? null : (" AND " + this.mstr_ColumnFullName)
			});
			return query;
		}

		/// <summary>
		/// Same as GetSelectRangeSql plus an IN filter on the mask column, with range.MUSID_COER
		/// inserted as text.
		/// </summary>
		protected override string GetSelectRangeInSql(string columns, FilterSet.RangeFilter range)
		{
			string query = "SELECT {0} FROM {1} {2} WHERE {3} BETWEEN CONVERT(TIMESTAMP,CAST({4} AS BIGINT)) AND CONVERT(TIMESTAMP,CAST({5} AS BIGINT)) AND {3} IN({6}) {7}";
			query = string.Format(query, new object[]
			{
				(columns == null) ? "*" : columns,
				this.mstr_TableFullName,
				this.Cmd_ForChkpt(false),
				this.mstr_MaskColumnName,
				range.FIRST_TIME,
				range.LAST_TIME,
				range.MUSID_COER,
				(this.mstr_ColumnFullName == null) ? null : (" AND " + this.mstr_ColumnFullName)
			});
			return query;
		}

		/// <summary>
		/// Example: column c and value 7 give c=CONVERT(BINARY(4),CONVERT(BIGINT,7)). Converting
		/// BIGINT to BINARY(4) keeps the low four bytes, matching the 4-byte MUSID size.
		/// </summary>
		protected override string GetEqualityCondition(string columnName, long value)
		{
			return string.Format("{0}=CONVERT(BINARY(4),CONVERT(BIGINT,{1}))", columnName, value);
		}

		protected override QueryCommand CreateSelectCommand(string columns, string[] keyColumns)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int num = 0;
			foreach (string keyColumn in keyColumns)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(" AND ");
				}
				string parameterName = "@PS_" + num++;
				stringBuilder.Append(this._connector.EscapeName(keyColumn) + "=" + parameterName);
			}
			QueryCommand command = this._connector.CreateCommand(string.Format("SELECT {0} FROM {1} WHERE {2}", columns, this.mstr_TableFullName, stringBuilder.ToString()), false);
			num = 0;
			string[] array = keyColumns;
			for (int i = 0; i < array.Length; i++)
			{
				command.AddParameter("@PS_" + num++, null);
			}
			return command;
		}

		/// <summary>
		/// Uses the same key and parameter scheme as CreateSelectCommand, producing a DELETE
		/// limited to rows that match every key.
		/// </summary>
		protected override QueryCommand CreateDeleteCommand(string[] keyColumns)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int num = 0;
			foreach (string keyColumn in keyColumns)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(" AND ");
				}
				string parameterName = "@PS_" + num++;
				stringBuilder.Append(this._connector.EscapeName(keyColumn) + "=" + parameterName);
			}
			QueryCommand command = this._connector.CreateCommand(string.Format("DELETE FROM {1} WHERE {2}", null, this.mstr_TableFullName, stringBuilder.ToString()), false);
			num = 0;
			string[] array = keyColumns;
			for (int i = 0; i < array.Length; i++)
			{
				command.AddParameter("@PS_" + num++, null);
			}
			return command;
		}

		/// <summary>
		/// Adds the prefix, then checks tempdb with OBJECT_ID; the ## prefix makes the table a
		/// global temporary table visible to all sessions. Inside the brackets ] is doubled, then '
		/// is doubled for the string literal. The scalar is turned into text with string.Concat,
		/// and any non-empty text counts as existing. Any exception is swallowed and reported as
		/// false.
		/// </summary>
		protected override bool ALL_QUERY_TEMP_TABLE_EXIST(string objectName)
		{
			objectName = "##CHECKOO" + objectName;
			try
			{
				if (!string.IsNullOrEmpty(string.Concat(this._connector.ExecuteScalar("select OBJECT_ID('tempdb..[" + objectName.Replace("]", "]]").Replace("'", "''") + "]');"))))
				{
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		/// <summary>
		/// Uses the same ##CHECKOO prefix and ] escaping as the existence check and the drop, so
		/// all three name the same table.
		/// </summary>
		protected override string ALL_QUERY_TEMP_TABLE_CREATE(string objectName)
		{
			objectName = "##CHECKOO" + objectName;
			return "create table [" + objectName.Replace("]", "]]") + "](FNAME int)";
		}

		protected override string ALL_QUERY_TEMP_TABLE_CLOSE(string objectName)
		{
			objectName = "##CHECKOO" + objectName;
			return "drop table [" + objectName.Replace("]", "]]") + "]";
		}
		static SqlServerDialect()
		{
			byteArrayType = typeof(Byte[]);
		}
	}
}
