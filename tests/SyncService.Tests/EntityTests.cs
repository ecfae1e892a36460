/*
 * Unit tests for the sync entities: lookups and sorting on project item collections, the plain
 * clone of an item-state collection, the key attributes that IDriverRefer reads, and round trips
 * of projects, log entries and operation results through the XML and data-contract serializers.
 * Each test builds its objects in memory and uses no store or service.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TorlaLia.CommLibrary.Entity;
using TorlaLia.DataConnector.ClassDriver.Entity;
using TorlaLia.DataConnector.Entity.ConnectionComplex;
using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using TorlaLia.SyncNavigator.SyncLib.Entity;
using TorlaLia.SyncNavigator.SyncLib.SyncDB.Entity;
using Xunit;

namespace SyncService.Tests
{
    public class EntityTests
    {
        /// <summary>
        /// Builds a project item with the given UID in Int64_0, order, schema and name; the tests
        /// set nothing else on it.
        /// </summary>
        private static DBSyncProjectItem Item(long uid, int order, string schema, string name)
        {
            return new DBSyncProjectItem { Int64_0 = uid, OrderID = order, SourceSchema = schema, SourceObjectName = name };
        }

        [Fact]
        public void ProjectItemCollection_FindsAndSortsItems()
        {
            // Two items share UID 3 and two share order 1, so the lookups and the sort below both
            // meet duplicates.
            var coll = new DBSyncProjectItemColl { Item(1, 2, "dbo", "b"), Item(2, 1, "dbo", "z"), Item(3, 1, "dbo", "a"), Item(3, 9, "x", "dup") };

            // The match goes by schema and name: dbo and b return the first item itself
            // (Assert.Same), while schema other finds nothing.
            Assert.Same(coll[0], coll.QueryByGenericName("cat", "dbo", "b"));
            Assert.Null(coll.QueryByGenericName("cat", "other", "b"));
            // Of the two items with UID 3, the one added first (a) is returned, not dup.
            Assert.Equal("a", coll.QueryByUID(3).SourceObjectName);
            Assert.Null(coll.QueryByUID(42));

            coll.SortByOrderID();
            // Orders 2, 1, 1, 9 sort to a, z, b, dup; within order 1, a comes before z although z
            // was added first, so this tie order is part of what the test expects.
            Assert.Equal(new[] { "a", "z", "b", "dup" }, coll.ConvertAll(i => i.SourceObjectName).ToArray());
        }

        [Fact]
        public void ItemStateCollection_PlainCloneSharesItemsAndFindsByOwner()
        {
            var coll = new DBSyncProjectItemStateColl { IDENTITY = 7 };
            coll.Items.Add(new DBSyncProjectItemState { OwnerID = 11 });
            coll.Items.Add(new DBSyncProjectItemState { OwnerID = 12 });

            // The clone gets a new Items list holding the same item objects and keeps IDENTITY, so
            // clearing the clone's list leaves the original with its two items.
            var clone = (DBSyncProjectItemStateColl)coll.PlainClone();
            Assert.NotSame(coll.Items, clone.Items);
            Assert.Same(coll.Items[1], clone.Items[1]);
            Assert.Equal(7, clone.IDENTITY);
            clone.Items.Clear();
            Assert.Equal(2, coll.Items.Count);

            // FindByOwnerID returns the stored item itself, and null for an owner id that no item
            // has.
            Assert.Same(coll.Items[1], coll.FindByOwnerID(12));
            Assert.Null(coll.FindByOwnerID(13));
        }

        /// <summary>
        /// Marks one property as the main key and one as the refer key, for IDriverRefer to find by
        /// attribute.
        /// </summary>
        private class Referring
        {
            [IDriverRefer(IDriverReferType.MainKey)] public long Main { get; set; }
            [IDriverRefer(IDriverReferType.ReferKey)] public object Refer { get; set; }
        }

        private class Plain
        {
            public long Value { get; set; }
        }

        [Fact]
        public void DriverRefer_ExtractsAndSetsKeysOrFails()
        {
            // ExtractMainID reads the property marked MainKey and SetReferID writes the one marked
            // ReferKey; a type with neither mark makes both calls throw InvalidOperationException.
            var row = new Referring { Main = 5 };
            Assert.Equal(5L, IDriverRefer.ExtractMainID(row));
            IDriverRefer.SetReferID(row, "x");
            Assert.Equal("x", row.Refer);

            Assert.Throws<InvalidOperationException>(() => IDriverRefer.ExtractMainID(new Plain()));
            Assert.Throws<InvalidOperationException>(() => IDriverRefer.SetReferID(new Plain(), 1));
        }

        [Fact]
        public void ProjectInfo_SurvivesTheStoreXmlForm()
        {
            // The id is set through Int64_0 here and checked through Id after the round trip.
            var info = new DBSyncProjectInfo { Int64_0 = 3, Name = "p", GUID = "g-1", SourceUniqueValue = 9 };
            info.ConfigInfo = new DBSyncConfigInfo();
            info.SourceAddress = new SyncAddress { SyncerName = "MySQL-SYNCER", ConnAddress = "127.0.0.1", ConnectionComplex = new Connection_MySQL { ServerHost = "h" } };
            info.TransContent = new DBSyncProjectItemColl { Item(4, 1, "", "t1") };
            info.TransContent[0].TransContent = new DBSyncProjectItemTransContent { TransConds = "id > 1" };

            // The round trip must keep nested objects: the connection set as a Connection_MySQL
            // comes back as that type, and the item's trans content keeps its condition.
            var serializer = new XmlSerializer(typeof(DBSyncProjectInfo));
            var writer = new StringWriter();
            serializer.Serialize(writer, info);
            var back = (DBSyncProjectInfo)serializer.Deserialize(new StringReader(writer.ToString()));

            Assert.Equal(3, back.Id);
            Assert.Equal("g-1", back.GUID);
            Assert.Equal(9u, back.SourceUniqueValue);
            Assert.Equal("h", ((Connection_MySQL)back.SourceAddress.ConnectionComplex).ServerHost);
            Assert.Equal(4, back.TransContent[0].Int64_0);
            Assert.Equal("id > 1", back.TransContent[0].TransContent.TransConds);
            Assert.NotNull(back.ConfigInfo);

            // A log entry takes the XML form too, and keeps its type.
            var logSerializer = new XmlSerializer(typeof(LogInfo));
            writer = new StringWriter();
            logSerializer.Serialize(writer, new LogInfo { Type = LogType.Error });
            Assert.Equal(LogType.Error, ((LogInfo)logSerializer.Deserialize(new StringReader(writer.ToString()))).Type);
        }

        /// <summary>
        /// Sends a value through DataContractSerializer and back in memory; the stream is rewound
        /// first, because ReadObject reads from the current position.
        /// </summary>
        private static T WcfRoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, value);
            stream.Position = 0;
            return (T)serializer.ReadObject(stream);
        }

        [Fact]
        public void Results_SurviveTheWcfSerializer()
        {
            var table = new DataTable("t");
            table.Columns.Add("id", typeof(int));
            table.Rows.Add(5);
            var data = WcfRoundTrip(new OperationResult<DataTable>(OperationResultCode.SUCC, table));
            Assert.Equal(5, data.Data.Rows[0]["id"]);

            // A result built from an exception takes the EXCEPTION code and keeps the exception's
            // message.
            var failed = WcfRoundTrip(new OperationResult<DataTable>(new InvalidOperationException("boom")));
            Assert.Equal(OperationResultCode.EXCEPTION, failed.Code);
            Assert.Contains("boom", failed.ExceptionMessage);

            var connect = WcfRoundTrip(new SyncConnectResult(SyncConnectResultCode.SYNCER_CHECK_CONN_LOGIN_FAIL, new[] { "denied" }));
            Assert.Equal(SyncConnectResultCode.SYNCER_CHECK_CONN_LOGIN_FAIL, connect.Code);
            Assert.Equal(new[] { "denied" }, connect.MessageArgs);
        }

        [Fact]
        public void ParseDefMessage_GivesTheResourceText()
        {
            // Code 1 maps to the FAIL resource text; a code with no text of its own, such as
            // 12345, gets the UNKNOWN text with the code filled in, and CommResultFA's
            // ParseMessage shows the code as well.
            Assert.Equal(resCommResult.FAIL, CommResult<int>.ParseDefMessage(1, new string[0]));
            Assert.Equal(string.Format(resCommResult.UNKNOWN, 12345), CommResult<int>.ParseDefMessage(12345, new string[0]));
            Assert.Contains("12345", new CommResultFA { Code = 12345 }.ParseMessage());
        }
    }
}
