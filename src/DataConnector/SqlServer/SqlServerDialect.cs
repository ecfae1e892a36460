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
		private static readonly Type byteArrayType;

		public override bool SupportsFastSet
		{
			get
			{
				return true;
			}
		}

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
		/// NOCOUNT suppresses row-count messages from batched statements.
		/// </summary>
		protected override string BuildFastSetInit()
		{
			return "SET NOCOUNT ON;";
		}

		protected override bool IsRowVersionColumn(DBColumnInfo column, bool timestampOnly)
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
					// binary(8) and bigint count as row versions only when timestampOnly is false.
					if (columnType == "binary" && column.ColumnMaxLen == 8L)
					{
						return true;
					}
				}
			}
			return false;
		}

		protected override string FormatTimeSpan(TimeSpan value)
		{
			return null;
		}

		protected override bool IsMaskColumn(DBColumnInfo column)
		{
			SyncMode mode = GEnum1_1;
			switch (mode)
			{
				// The mask types accepted here must agree with DEFAULT_DEST_MASK_FIELD_TYPE and
				// its size for the same mode. Any other mode throws.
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

		protected override string DEFAULT_DEST_MASK_FIELD_TYPE
		{
			get
			{
				switch (GEnum1_1)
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
				switch (GEnum1_1)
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

		protected override string DEFAULT_SOURCE_MUSID_FIELD_TYPE
		{
			get
			{
				switch (GEnum1_1)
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
				switch (GEnum1_1)
				{
				case SyncMode.Incremental:
				case SyncMode.Merge:
					return 4L;
				default:
					throw new NotImplementedException();
				}
			}
		}

		public override Type ByteArrayType
		{
			get
			{
				return byteArrayType;
			}
		}

		public override SyncMode GEnum1_0
		{
			get
			{
				return SyncMode.Incremental;
			}
		}

		protected override string Cmd_FormatDateTimeValue(long input)
		{
			DBVersion subVer = Interface1_0.DBVersion_0;
			// Only a MySql DBVersion is handled and any other value throws. As a result, every
			// Merge-mode query that formats dates throws too.
			if (subVer != DBVersion.MySql)
			{
				throw new NotImplementedException();
			}
			DateTime t = DateTimeConverter.smethod_11(input, dateTime_0);
			return GInterface6_0.FormatDate(t);
		}

		protected override long Cmd_FormatDateTimeToInt64(DateTime input)
		{
			DBVersion subVer = Interface1_0.DBVersion_0;
			if (subVer != DBVersion.MySql)
			{
				throw new NotImplementedException();
			}
			long num = DateTimeConverter.smethod_10(input, dateTime_0);
			return num;
		}

		public override string FormatTimestampFromInt64(long value)
		{
			// The literal is cast to BIGINT before conversion so it keeps the 8-byte width of
			// timestamp. Example: 42 becomes CONVERT(TIMESTAMP,CAST(42 AS BIGINT)).
			return string.Concat("CONVERT(TIMESTAMP,CAST(", value, " AS BIGINT))");
		}

		public override string FormatIntegerValue(long value)
		{
			switch (GEnum1_1)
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
			// SQL Server allows IDENTITY_INSERT ON for only one table per session, so it must be
			// switched OFF before it is enabled elsewhere.
			return "SET IDENTITY_INSERT " + this.String_4 + (enable ? " ON " : " OFF ") + ";";
		}

		public override float EstimateRowSize()
		{
			float num = 0f;
			// A null or empty column collection gives 0.
			if (this.DBColumnInfoColl_0 != null && this.DBColumnInfoColl_0.Count > 0)
			{
				foreach (DBColumnInfo current in this.DBColumnInfoColl_0)
				{
					string columnType;
					if ((columnType = current.ColumnType) != null)
					{
						if (columnType == "char" || columnType == "varchar" || columnType == "nchar" || columnType == "nvarchar" || columnType == "binary" || columnType == "varbinary")
						{
							// Character and binary types add their declared length, and a missing
							// or non-positive length adds 8000. Any other type adds 10. Example:
							// int, varchar(50) and a varbinary of length -1 give 10 + 50 + 8000 =
							// 8060.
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
		public override bool HasImageColumn()
		{
			// A null or empty column collection gives false.
			if (this.DBColumnInfoColl_0 != null && this.DBColumnInfoColl_0.Count > 0)
			{
				foreach (DBColumnInfo current in this.DBColumnInfoColl_0)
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

		public override object BoxUnsigned(uint value)
		{
			return UnsignedValueHelper.smethod_0(value);
		}

		/// <summary>Специальная обработка при конвертации структуры</summary>
		protected override void ConvertTableStruct_ConvStruct_NotFoundItem(string fromSubVer, string toSubVer, DBColumnInfo c, string findType)
		{
			// For MySQL targets, uniqueidentifier becomes char(38), enough for a GUID written with
			// braces. Other unmatched types fall through to the base class.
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
			// The base conversion runs first, so this check sees the converted type. MySQL's
			// VARBINARY needs a length, so a missing one is set to 1.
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

		protected override string BuildEmptyQuery()
		{
			// TOP 0 returns the column layout without rows. WHERE is always emitted, so String_8
			// must hold a condition here.
			return string.Format("select top 0 * from {0} where {1}", this.String_4, this.String_8);
		}

		protected override string BuildAddIdentityColumn(string columnName, out DBColumnInfo column)
		{
			// SQL Server allows one primary key per table, so this fails if String_4 already has
			// one. The out column describes the added identity column.
			string statement = string.Format("ALTER TABLE {0} ADD {1} INT NOT NULL IDENTITY (1, 1)  PRIMARY KEY;", this.String_4, this.ginterface6_0.EscapeName(columnName));
			column = new DBColumnInfo();
			column.ColumnName = columnName;
			column.ColumnType = "int";
			column.IsPrimaryKey = true;
			return statement;
		}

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
					primaryKeys.Append(this.ginterface6_0.EscapeName(column.ColumnName));
				}
				// Key columns get false unless columns are being added, and keyFlag forces false
				// for every column.
				definitions.AppendLine(ColumnDefinitionBuilder.smethod_0(column, (!column.IsPrimaryKey || addingColumns) && !keyFlag));
			}
		}

		protected override QueryCommand BuildCreateIndex(string columnName, string indexName, bool unique, bool clustered, bool ascending)
		{
			// Example: unique, clustered and ascending give CREATE UNIQUE CLUSTERED INDEX ix ON
			// String_4 (col ASC), with escaped names.
			string statement = string.Format("CREATE {3} {4} INDEX {1} ON {0} ({2} {5}) ", new object[]
			{
				this.String_4,
				this.ginterface6_0.EscapeName(indexName),
				this.ginterface6_0.EscapeName(columnName),
				unique ? "UNIQUE" : "",
				clustered ? "CLUSTERED" : "NONCLUSTERED",
				ascending ? "ASC" : "DESC"
			});
			return this.ginterface6_0.CreateCommand(statement, false);
		}

		protected override string BuildAddColumns(DBColumnInfoColl columns, bool addingColumns)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(string.Format("ALTER TABLE {0} ADD ", this.String_4));
			// The primary key builder is discarded, because ALTER TABLE ADD declares no constraint
			// here.
			this.AppendColumnDefinitions(columns, stringBuilder, new StringBuilder(), false, addingColumns);
			return stringBuilder.ToString();
		}

		protected override QueryCommand BuildAddColumn(DBColumnInfo column, bool nullableFlag)
		{
			string statement = string.Format("ALTER TABLE {0} ADD {1}", this.String_4, ColumnDefinitionBuilder.smethod_0(column, !nullableFlag));
			return this.ginterface6_0.CreateCommand(statement, false);
		}

		protected override string BuildCreateTable(DBColumnInfoColl columns, string tableName, bool keyFlag)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine("CREATE TABLE " + this.String_4 + " (");
			StringBuilder definitions = new StringBuilder();
			StringBuilder primaryKeys = new StringBuilder();
			this.AppendColumnDefinitions(columns, definitions, primaryKeys, keyFlag, false);
			if (primaryKeys.Length > 0)
			{
				// Key columns go into one clustered constraint, in their column order. The comma
				// is needed because the last definition has none.
				string constraint = string.Format("CONSTRAINT {0} PRIMARY KEY  CLUSTERED ({1})", this.ginterface6_0.EscapeName("PK_" + StringHelper.smethod_4(null, false)), primaryKeys.ToString());
				definitions.Append(",");
				definitions.AppendLine(constraint);
			}
			stringBuilder.Append(definitions.ToString());
			stringBuilder.Append(")");
			return stringBuilder.ToString();
		}

		protected override string BuildTableHints(List<string> indexNames, string[] hints)
		{
			// With no index names the result is empty, and hints are not emitted.
			if (indexNames == null || indexNames.Count == 0)
			{
				return "";
			}
			string hintText = StringHelper.smethod_16(hints, ",", null, null, true);
			string text = this.ginterface6_0.JoinNames(indexNames);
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

		protected override string BuildMinMaxCountQuery(long minValue, long maxValue)
		{
			string query = null;
			SyncMode mode = GEnum1_1;
			object lowValue;
			object highValue;
			switch (mode)
			{
			case SyncMode.Incremental:
				// MIN and MAX are converted to BIGINT so timestamp and binary(8) values come back
				// as integers. Merge instead compares formatted date literals.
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
			query = string.Format(query, new object[]
			{
				this.String_4,
				this.String_0,
				this.method_4(true),
				lowValue,
				highValue,
				(this.String_8 == null) ? null : (" AND " + this.String_8)
			});
			return query;
		}

		protected override string BuildMinMaxQuery()
		{
			string query = "SELECT CONVERT(BIGINT,MIN({1})) a,CONVERT(BIGINT,MAX({1})) b,COUNT(*) c FROM {0} {2} {3}";
			query = string.Format(query, new object[]
			{
				this.String_4,
				this.String_0,
				this.method_4(true),
				(this.String_8 == null) ? null : (" where " + this.String_8)
			});
			return query;
		}

		protected override string BuildTopMaxQuery(long minValue, int top, long maxValue)
		{
			// The inner query takes at most {1} rows in ascending order from the range, so m2 is
			// the upper bound of the next batch and c its size. Example: top 1000 with 5000
			// matching rows gives the 1000th smallest value and c = 1000.
			string query = "SELECT CONVERT(BIGINT,MAX(a)) m2,COUNT(*) c FROM (SELECT TOP {1} {0} a FROM {2} {3} WHERE {0} BETWEEN CONVERT(BIGINT,{4}) AND CONVERT(BIGINT,{5}) {6} ORDER BY {0}) TAB_1";
			query = string.Format(query, new object[]
			{
				this.String_0,
				top,
				this.String_4,
				this.method_4(true),
				minValue,
				maxValue,
				(this.String_8 == null) ? null : (" AND " + this.String_8)
			});
			return query;
		}

		protected override string BuildMaxCountQuery(long minValue, long maxValue, long limit)
		{
			string query = null;
			SyncMode mode = GEnum1_1;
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
				this.String_0,
				0,
				this.String_4,
				this.method_4(true),
				lowValue,
				highValue,
				(this.String_8 == null) ? null : (" AND " + this.String_8)
			});
			return query;
		}

		protected override string BuildDeleteRangeQuery(long minValue, long maxValue, bool inside)
		{
			string query = null;
			SyncMode mode = GEnum1_1;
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
				this.String_4,
				this.String_0,
				inside ? "" : "NOT",
				lowValue,
				highValue,
				(this.String_8 == null) ? null : (" AND " + this.String_8)
			});
			return query;
		}

		protected override string BuildDeleteInQuery(FilterSet.RangeFilter range)
		{
			string query = null;
			SyncMode mode = GEnum1_1;
			object lowValue;
			object highValue;
			switch (mode)
			{
			case SyncMode.Incremental:
				// range.string_0 is inserted verbatim into IN (...) and must hold at least one
				// value.
				query = "DELETE FROM {0} WHERE {1} BETWEEN CONVERT(BIGINT,{2}) AND CONVERT(BIGINT,{3}) AND {1} IN ({4}) {5}";
				lowValue = range.long_0;
				highValue = range.long_1;
				break;
			case SyncMode.Merge:
				query = "DELETE FROM {0} WHERE {1} BETWEEN {2} AND {3} AND {1} IN ({4}) {5}";
				lowValue = this.Cmd_FormatDateTimeValue(range.long_0);
				highValue = this.Cmd_FormatDateTimeValue(range.long_1);
				break;
			default:
				throw new NotImplementedException();
			}
			query = string.Format(query, new object[]
			{
				this.String_4,
				this.String_0,
				lowValue,
				highValue,
				range.string_0,
				(this.String_8 == null) ? null : (" AND " + this.String_8)
			});
			return query;
		}

		protected override string BuildDeleteNullQuery()
		{
			string query = string.Format("DELETE FROM {0} WHERE {1} IS NULL {2}", this.String_4, this.String_0, (this.String_8 == null) ? null : (" AND " + this.String_8));
			return query;
		}

		protected override string BuildSelectRangeQuery(long minValue, long maxValue, string extraColumns, bool useTimestamp)
		{
			string query = null;
			object lowValue;
			object highValue;
			if (useTimestamp)
			{
				// When useTimestamp is set, GEnum1_1 is not consulted and bounds are always
				// compared as timestamps.
				query = "SELECT CONVERT(BIGINT,{0}) {5} FROM {1} {2} WHERE {0} BETWEEN CONVERT(TIMESTAMP,CAST({3} AS BIGINT)) AND CONVERT(TIMESTAMP,CAST({4} AS BIGINT)) {6} ORDER BY {0}";
				lowValue = minValue;
				highValue = maxValue;
			}
			else
			{
				switch (GEnum1_1)
				{
				case SyncMode.Incremental:
					query = "SELECT CONVERT(BIGINT,{0}) {5} FROM {1} {2} WHERE {0} BETWEEN CONVERT(BIGINT,{3}) AND CONVERT(BIGINT,{4}) {6} ORDER BY {0}";
					lowValue = minValue;
					highValue = maxValue;
					break;
				case SyncMode.Merge:
					if (Interface1_0.DBVersion_0 != DBVersion.MySql)
					{
						throw new NotImplementedException();
					}
					// In Merge mode the value is returned as whole seconds after dateTime_0.
					// DATEDIFF yields an int, so differences beyond about 68 years raise an
					// overflow error.
					query = "SELECT CONVERT(BIGINT,DATEDIFF(ss,'" + this.dateTime_0 + "',{0})) {5} FROM {1} {2} WHERE {0} BETWEEN {3} AND {4} {6} ORDER BY {0}";
					lowValue = this.Cmd_FormatDateTimeValue(minValue);
					highValue = this.Cmd_FormatDateTimeValue(maxValue);
					break;
				default:
					throw new NotImplementedException();
				}
			}
			return string.Format(query, new object[]
			{
				this.String_0,
				this.String_4,
				this.method_4(false),
				lowValue,
				highValue,
				string.IsNullOrEmpty(extraColumns) ? null : ("," + extraColumns),
				(this.String_8 == null) ? null : (" AND " + this.String_8)
			});
		}

		protected override string BuildSelectColumnsRangeQuery(string columns, long minValue, long maxValue)
		{
			// A null columns argument selects every column.
			string query = "SELECT {0} FROM {1} {2} WHERE {3} BETWEEN CONVERT(TIMESTAMP,CAST({4} AS BIGINT)) AND CONVERT(TIMESTAMP,CAST({5} AS BIGINT)) {6}";
			query = string.Format(query, new object[]
			{
				(columns == null) ? "*" : columns,
				this.String_4,
				this.method_4(false),
				this.String_0,
				minValue,
				maxValue,
				(this.String_8 == null) ? null : (" AND " + this.String_8)
			});
			return query;
		}

		protected override string BuildSelectInRangeQuery(string columns, FilterSet.RangeFilter range)
		{
			string query = "SELECT {0} FROM {1} {2} WHERE {3} BETWEEN CONVERT(TIMESTAMP,CAST({4} AS BIGINT)) AND CONVERT(TIMESTAMP,CAST({5} AS BIGINT)) AND {3} IN({6}) {7}";
			query = string.Format(query, new object[]
			{
				(columns == null) ? "*" : columns,
				this.String_4,
				this.method_4(false),
				this.String_0,
				range.long_0,
				range.long_1,
				range.string_0,
				(this.String_8 == null) ? null : (" AND " + this.String_8)
			});
			return query;
		}

		protected override string BuildBinaryKeyCondition(string columnName, long value)
		{
			// Example: column c and value 7 give c=CONVERT(BINARY(4),CONVERT(BIGINT,7)). The
			// 4-byte width matches DEFAULT_SOURCE_MUSID_FIELD_TYPE_SIZE.
			return string.Format("{0}=CONVERT(BINARY(4),CONVERT(BIGINT,{1}))", columnName, value);
		}

		protected override QueryCommand BuildSelectCommand(string columns, string[] keyColumns)
		{
			StringBuilder stringBuilder = new StringBuilder();
			int num = 0;
			foreach (string keyColumn in keyColumns)
			{
				if (stringBuilder.Length > 0)
				{
					stringBuilder.Append(" AND ");
				}
				// Parameters are named @PS_0, @PS_1 and so on, in keyColumns order. keyColumns
				// must hold at least one name, or the WHERE clause is left empty.
				string parameterName = "@PS_" + num++;
				stringBuilder.Append(this.ginterface6_0.EscapeName(keyColumn) + "=" + parameterName);
			}
			QueryCommand command = this.ginterface6_0.CreateCommand(string.Format("SELECT {0} FROM {1} WHERE {2}", columns, this.String_4, stringBuilder.ToString()), false);
			// The counter restarts here so the parameters added below get exactly the names used
			// in the WHERE text. Their values start as null and are set later.
			num = 0;
			string[] array = keyColumns;
			for (int i = 0; i < array.Length; i++)
			{
				command.AddParameter("@PS_" + num++, null);
			}
			return command;
		}

		protected override QueryCommand BuildDeleteCommand(string[] keyColumns)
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
				stringBuilder.Append(this.ginterface6_0.EscapeName(keyColumn) + "=" + parameterName);
			}
			QueryCommand command = this.ginterface6_0.CreateCommand(string.Format("DELETE FROM {1} WHERE {2}", null, this.String_4, stringBuilder.ToString()), false);
			num = 0;
			string[] array = keyColumns;
			for (int i = 0; i < array.Length; i++)
			{
				command.AddParameter("@PS_" + num++, null);
			}
			return command;
		}

		protected override bool ALL_QUERY_TEMP_TABLE_EXIST(string objectName)
		{
			// The ## prefix makes this a global temporary table seen by all sessions. All three
			// ALL_QUERY_TEMP_TABLE methods must add the same prefix.
			objectName = "##CHECKOO" + objectName;
			try
			{
				// ] is doubled for the bracketed name and ' for the string literal. OBJECT_ID
				// gives NULL when the table is absent, which concatenates to an empty string. Any
				// exception also counts as absent.
				if (!string.IsNullOrEmpty(string.Concat(this.ginterface6_0.ExecuteScalar("select OBJECT_ID('tempdb..[" + objectName.Replace("]", "]]").Replace("'", "''") + "]');"))))
				{
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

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
