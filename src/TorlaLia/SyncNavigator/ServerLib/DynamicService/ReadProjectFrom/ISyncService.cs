/*
 * Declares a sync service's lifecycle (Initialize, StartSync, StopSync and an interval in
 * milliseconds). It also declares the table operations on BaseItem rows keyed by UID: reading
 * every UserContent, getting the next UID, insert, update, checking for records and delete.
 */
using System;
using App.Models;
using TorlaLia.CommLibrary.Entity;

namespace TorlaLia.SyncNavigator.ServerLib.DynamicService.ReadProjectFrom
{
    public interface ISyncService
    {
        bool Initialize();

        bool StartSync();

        void StopSync();

        long SyncIntervalMs { get; }

        string[] GetAllUserContents<T, TCollection>(string tableName) where T : ICloneable, IVersionedItem where TCollection : BaseIdeList<T>;

        long GetNextUid(string tableName);

        bool InsertItem<T>(string tableName, BaseItem baseItem);

        bool UpdateItem<T>(string tableName, BaseItem baseItem);

        bool HasRecords(string tableName);

        bool DeleteItem(string tableName, long uid);
    }
}
