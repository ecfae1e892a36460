using TorlaLia.SyncNavigator.CommLib.LogService.Entity;
using TorlaLia.SyncNavigator.CommLib.SyncService.SyncDB.Entity;
using System.IO;
using System.Xml.Serialization;
using ns34;
using TorlaLia.SyncNavigator.ServerLib.DynamicService.ReadProjectFrom;

namespace ns73
{
	/// <summary>
	/// The sync projects, kept in SYNC_DATA/SYNC_PROJECT.xml. Callers get copies: what they change stays
	/// out of the store until they pass it to Update.
	/// </summary>
	public class ProjectInfoMapper : PersistentCollection<DBSyncProjectInfo, DBSyncProjectInfoColl, ProjectInfoMapper>
	{
		private ProjectInfoMapper()
		{
			this.LoadDataByXMLFile();
		}

		protected override string DATA_SAVE_PATH
		{
			get { return "SYNC_DATA"; }
		}

		protected override string DATA_SAVE_FILE
		{
			get { return "SYNC_PROJECT"; }
		}

		protected override string APP_NAME
		{
			get { return "SYNC_PROJECT_MANAGER"; }
		}

		protected override SystemSource SourceID
		{
			get { return SystemSource.SYSTEM; }
		}

		/// <summary>
		/// A copy through the XML form the store keeps (the connection option types are not [Serializable]).
		/// </summary>
		private static T XmlCopy<T>(T source)
		{
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			using (MemoryStream stream = new MemoryStream())
			{
				serializer.Serialize(stream, source);
				stream.Position = 0;
				return (T)serializer.Deserialize(stream);
			}
		}

		/// <summary>
		/// Every project, used or not.
		/// </summary>
		public DBSyncProjectInfoColl Select()
		{
			lock (lockObject)
			{
				return XmlCopy<DBSyncProjectInfoColl>(DataColl);
			}
		}

		/// <summary>
		/// The project with this UID, or null.
		/// </summary>
		public DBSyncProjectInfo Select(long projectId)
		{
			lock (lockObject)
			{
				foreach (DBSyncProjectInfo item in DataColl.Items)
				{
					if (item.Id == projectId)
					{
						return XmlCopy<DBSyncProjectInfo>(item);
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Stores the project in place of the one with its UID, or adds it.
		/// </summary>
		public bool Update(DBSyncProjectInfo projectInfo)
		{
			lock (lockObject)
			{
				DBSyncProjectInfoColl newColl = XmlCopy<DBSyncProjectInfoColl>(DataColl);
				DBSyncProjectInfo copy = XmlCopy<DBSyncProjectInfo>(projectInfo);
				int index = newColl.Items.FindIndex(p => p.Id == projectInfo.Id);
				if (index >= 0)
				{
					newColl.Items[index] = copy;
				}
				else
				{
					newColl.Items.Add(copy);
				}
				if (newColl.IDENTITY < projectInfo.Id)
				{
					newColl.IDENTITY = projectInfo.Id;
				}
				return this.SaveData(newColl);
			}
		}

		/// <summary>
		/// The UID of the project with this name, 0 when there is none.
		/// </summary>
		public long method_27(string name)
		{
			lock (lockObject)
			{
				foreach (DBSyncProjectInfo item in DataColl.Items)
				{
					if (item.Name == name)
					{
						return item.Id;
					}
				}
				return 0L;
			}
		}

		/// <summary>
		/// The project of a SYNCPROJECT row: its UserContent XML (the form this store writes), under the row's UID.
		/// </summary>
		public DBSyncProjectInfo method_15(BaseItem baseItem)
		{
			DBSyncProjectInfo info;
			using (StringReader reader = new StringReader(baseItem.UserContent))
			{
				info = (DBSyncProjectInfo)new XmlSerializer(typeof(DBSyncProjectInfo)).Deserialize(reader);
			}
			info.Id = baseItem.UID;
			return info;
		}
	}
}
