using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ns38
{
	public static class ObjectCloner
	{
		/// <summary>
		/// A deep copy of a [Serializable] object graph; null stays null.
		/// </summary>
		public static T Clone<T>(T source)
		{
			if (source == null)
			{
				return default(T);
			}
			BinaryFormatter formatter = new BinaryFormatter();
			using (MemoryStream stream = new MemoryStream())
			{
				formatter.Serialize(stream, source);
				stream.Position = 0;
				return (T)formatter.Deserialize(stream);
			}
		}
	}
}
