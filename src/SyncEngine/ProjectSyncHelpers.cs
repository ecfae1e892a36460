using System;
using System.Collections.Generic;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.DataConnector.DBSchema.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;

namespace SyncEngine
{
    /// <summary>The column planning of a sync item: which columns move, under which names.</summary>
    internal static class ProjectSyncHelpers
    {
        private static bool Contains(DBColumnInfoColl columns, string name)
        {
            foreach (DBColumnInfo column in columns)
            {
                if (string.Equals(column.ColumnName, name, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        /// <summary>
        /// Whether the target structure has to be derived from the source: for a target table to
        /// create, or for source columns the target lacks when the target may be rewritten.
        /// </summary>
        public static bool smethod_0(DBSyncConfigInfo config, DBColumnInfoColl sourceColumns, DBColumnInfoColl destColumns)
        {
            if (destColumns == null || destColumns.Count == 0)
            {
                return config.Content_AllowCreateNewTable;
            }
            if (config.Content_AllowRewriterDestStruct)
            {
                foreach (DBColumnInfo column in sourceColumns)
                {
                    if (!Contains(destColumns, column.ColumnName)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Plans the transfer: the source columns whose target column exists are selected (by
        /// source name) and inserted (by target name, plus the target's source-id column). Key
        /// columns missing on either side are listed.
        /// </summary>
        public static void smethod_1(App.SyncServices.ISyncTable sourceTable, App.SyncServices.ISyncTable destTable, DBColumnInfoColl sourceColumns, DBColumnInfoColl destColumns,
            DBSyncProjectItemTransContent transContent, string[] keys, string sourceMaskName, string destSourceIdColumn, CommDicString renames, bool mergeMode,
            out List<string> missingInSource, out List<string> missingInDest, out string selectColumns, out string insertColumnList, out List<string> insertColumns)
        {
            missingInSource = new List<string>();
            missingInDest = new List<string>();
            if (keys != null)
            {
                foreach (string key in keys)
                {
                    if (!Contains(sourceColumns, key)) missingInSource.Add(key);
                    if (!Contains(destColumns, DestName(renames, key))) missingInDest.Add(key);
                }
            }
            List<string> selected = new List<string>();
            insertColumns = new List<string>();
            foreach (DBColumnInfo column in sourceColumns)
            {
                string destName = DestName(renames, column.ColumnName);
                if (IsSourceIdColumn(column.ColumnName) || IsRenameTarget(renames, column.ColumnName) || !Contains(destColumns, destName)) continue;
                selected.Add(column.ColumnName);
                insertColumns.Add(destName);
            }
            if (!string.IsNullOrEmpty(destSourceIdColumn))
            {
                insertColumns.Add(destSourceIdColumn);
            }
            selectColumns = sourceTable.Connector.JoinValues(selected);
            insertColumnList = insertColumns.Count == 0 ? null : destTable.Connector.JoinValues(insertColumns);
        }

        private static bool IsSourceIdColumn(string name)
        {
            return string.Equals(name, SyncAddress.DEFAULT_SOURCE_ID_FIELD_NAME, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether another source column takes this column's name in the target (the source mask
        /// taking the target mask name): the source's own column of that name is not transferred.
        /// </summary>
        private static bool IsRenameTarget(CommDicString renames, string sourceName)
        {
            foreach (CommDicItem<string> item in renames)
            {
                if (string.Equals(item.Prop_0, sourceName, StringComparison.OrdinalIgnoreCase) && !string.Equals(item.String_0, sourceName, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        private static string DestName(CommDicString renames, string sourceName)
        {
            foreach (CommDicItem<string> item in renames)
            {
                if (string.Equals(item.String_0, sourceName, StringComparison.OrdinalIgnoreCase)) return item.Prop_0;
            }
            return sourceName;
        }

        /// <summary>
        /// The source columns to transfer, named as in the target: the source mask column takes
        /// the target mask name, and the source's own column of that name is left out. renames lists
        /// each renamed column (source name, target name).
        /// </summary>
        public static DBColumnInfoColl smethod_2(DBSyncProjectItem item, DBColumnInfoColl sourceColumns, string[] keys, string sourceMaskName, string destMaskName, bool mergeMode, out CommDicString renames)
        {
            renames = new CommDicString();
            DBColumnInfoColl result = new DBColumnInfoColl();
            bool maskRenamed = Contains(sourceColumns, sourceMaskName) && !string.Equals(sourceMaskName, destMaskName, StringComparison.OrdinalIgnoreCase);
            foreach (DBColumnInfo column in sourceColumns)
            {
                if (IsSourceIdColumn(column.ColumnName) || (maskRenamed && string.Equals(column.ColumnName, destMaskName, StringComparison.OrdinalIgnoreCase))) continue;
                if (string.Equals(column.ColumnName, sourceMaskName, StringComparison.OrdinalIgnoreCase) && !string.Equals(sourceMaskName, destMaskName, StringComparison.OrdinalIgnoreCase))
                {
                    renames.Add(new CommDicItem<string>(column.ColumnName, destMaskName));
                    DBColumnInfo renamed = App.SyncServices.DatabaseDialect.CloneColumn(column);
                    renamed.ColumnName = destMaskName;
                    result.Add(renamed);
                    continue;
                }
                result.Add(column);
            }
            return result;
        }

        /// <summary>Whether an inserted target column is an identity/auto-increment column (all columns when insertColumns is null).</summary>
        public static bool smethod_3(DBColumnInfoColl destColumns, string[] insertColumns)
        {
            foreach (DBColumnInfo column in destColumns)
            {
                if (column.AutoIncrement == null) continue;
                if (insertColumns == null) return true;
                foreach (string name in insertColumns)
                {
                    if (string.Equals(name, column.ColumnName, StringComparison.OrdinalIgnoreCase)) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Fills the texts of a project's external notifier. args are { DBSyncProjectState, bool isSucc }.
        /// {ProjectName}, {Result} (Succeeded/Failed), {StartTime}, {StopTime} (now while the run ends),
        /// {TransedCount} and {FailCount} are replaced, in any letter case; any other text stays as it is.
        /// </summary>
        public static string smethod_4(string text, object[] args)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            DBSyncProjectState state = args[0] as DBSyncProjectState;
            bool isSucc = (bool)args[1];
            return System.Text.RegularExpressions.Regex.Replace(text, @"\{(\w+)\}", delegate(System.Text.RegularExpressions.Match m)
            {
                switch (m.Groups[1].Value.ToUpperInvariant())
                {
                    case "PROJECTNAME": return state.Caption;
                    case "RESULT": return isSucc ? "Succeeded" : "Failed";
                    case "STARTTIME": return (state.StartTime ?? DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
                    case "STOPTIME": return (state.StopTime ?? DateTime.Now).ToString("yyyy-MM-dd HH:mm:ss");
                    case "TRANSEDCOUNT": return state.TotalTransedCount.ToString();
                    case "FAILCOUNT": return state.TotalFailCount.ToString();
                    default: return m.Value;
                }
            });
        }
    }
}
