using System;
using System.Collections;
using System.Runtime.Serialization;

namespace SyriFen.Library
{
	/// <summary>
	/// Base of the saved types that are kept only so old saved data still loads: it takes in
	/// whatever values were saved for the object and writes them out again unchanged.
	/// </summary>
	[Serializable]
	public class BlackHole : ISerializable
	{
		private Hashtable values = new Hashtable();

		protected BlackHole()
		{
		}

		/// <summary>
		/// Takes in the saved values; called from the deserializing constructor.
		/// </summary>
		protected void SetObjectData(SerializationInfo info, StreamingContext context)
		{
			values = new Hashtable();
			foreach (SerializationEntry entry in info)
			{
				values[entry.Name] = entry.Value;
			}
		}

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			foreach (DictionaryEntry entry in values)
			{
				info.AddValue((string) entry.Key, entry.Value);
			}
		}
	}
}
