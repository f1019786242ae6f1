using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SyriFen.Library
{
	/// <summary>
	/// A dictionary kept in the store (ya.cfg): it writes its keys and values as two arrays. The SOAP
	/// reader leaves the references inside the KeyValuePair structs of a plain dictionary unresolved,
	/// so a dictionary whose keys or values are objects would come back with nulls; it is filled from
	/// the arrays once the whole graph has been read.
	/// </summary>
	[Serializable]
	public class StoredDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
		private TKey[] storedKeys;
		private TValue[] storedValues;

		public StoredDictionary()
		{
		}

		public StoredDictionary(IDictionary<TKey, TValue> dictionary)
			: base(dictionary)
		{
		}

		protected StoredDictionary(SerializationInfo info, StreamingContext context)
		{
			storedKeys = (TKey[])info.GetValue("Keys", typeof(TKey[]));
			storedValues = (TValue[])info.GetValue("Values", typeof(TValue[]));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			TKey[] keys = new TKey[Count];
			TValue[] values = new TValue[Count];
			Keys.CopyTo(keys, 0);
			Values.CopyTo(values, 0);
			info.AddValue("Keys", keys);
			info.AddValue("Values", values);
		}

		public override void OnDeserialization(object sender)
		{
			if (storedKeys == null)
				return;
			for (int i = 0; i < storedKeys.Length; i++)
				this[storedKeys[i]] = storedValues[i];
			storedKeys = null;
			storedValues = null;
		}
	}
}
