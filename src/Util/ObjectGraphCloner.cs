using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Cytera.Mesa.Util
{
	/// <summary>
	/// Makes a deep clone of an object graph by using BinarySerialization to serialize then deserialize the
	/// object.
	/// </summary>
	public class ObjectGraphCloner
	{
		/// <summary>
		/// Every object in the graph must be serializable, or Serialize throws; the result is a
		/// separate copy that shares no references with obj.
		/// </summary>
		public static object CloneObjectGraph( object obj )
		{
			MemoryStream memoryStream = new MemoryStream();
			BinaryFormatter binaryFormatter = new BinaryFormatter();

			binaryFormatter.Serialize( memoryStream, obj );
			// Rewinds to the start so Deserialize reads the bytes just written.
			memoryStream.Seek( 0, SeekOrigin.Begin );

			return binaryFormatter.Deserialize( memoryStream );
		}


	}
}
