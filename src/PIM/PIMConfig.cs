/*
 * Holds named configuration entries in a Hashtable keyed by entry name and serializes them through
 * ISerializable. Reading an unknown name through the indexer creates and stores an empty entry, so
 * the indexer never returns null. Serializing writes each entry's Data under its name. String data
 * of entries marked Encrypt is wrapped in a CipherText first, and deserializing unwraps it and
 * sets Encrypt again.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
namespace SyriFen.PIM
{
	[Serializable] public class PIMConfig : ICollection, ISerializable
	{
		private readonly Hashtable hash = new Hashtable();
		public PIMConfig()
		{
		}
        public Entry this[string name]
        {
            get
            {
                Entry entry;
                lock (hash.SyncRoot)
                {
                    entry = (Entry)hash[name];
                    // The entry is created under the lock, so two threads asking for the same new
                    // name get one shared entry.
                    if ( entry == null )
                    {
                        entry = new Entry ( name );
                        hash [name] = entry;
                    }
                }
                return ( entry );
            }
        }
        public void Add(Entry entry)
		{
			if (entry == null)
			{
				throw new ArgumentNullException("entry");
			}
			lock (hash.SyncRoot)
			{
				// Hashtable.Add throws ArgumentException when the name is already present, and
				// that includes names the indexer created.
				hash.Add(entry.Name, entry);
			}
        }
		public ICollection EntryNames
		{
			get
			{
				// Returns the table's live key collection, which reflects later additions.
				return hash.Keys;
			}
		}

		#region ICollection Members
		public bool IsSynchronized
		{
			get { return hash.IsSynchronized; }
		}
		public int Count
		{
			get { return hash.Count; }
		}
		public void CopyTo(Entry[] array, int index)
		{
			hash.Values.CopyTo(array, index);
		}
		public void CopyTo(System.Array array, int index)
		{
			// Only Entry[] arrays are accepted; any other array type makes the cast throw
			// InvalidCastException.
			CopyTo((Entry[])array, index);
		}
		public object SyncRoot
		{
			get { return hash.SyncRoot; }
		}
		#endregion

		#region IEnumerable Members
		public IEnumerator GetEnumerator()
		{
			return hash.Values.GetEnumerator();
		}
		#endregion

		#region ISerializable Members

		public PIMConfig(SerializationInfo info, StreamingContext context)
		{
			// Only names and Data come back from the stream. DisplayName and Description are never
			// written, so they return as empty strings.
			foreach (SerializationEntry item in info)
			{
				Entry entry = new Entry(item.Name);
				entry.Data = item.Value;

				CipherText cipher = entry.Data as CipherText;
				if (cipher != null)
				{
					entry.Data = cipher.GetPlainText();
					// Encrypt is restored only for values stored as CipherText. An entry marked
					// Encrypt whose Data was not a string therefore comes back with Encrypt false.
					entry.Encrypt = true;
				}
				hash.Add(entry.Name, entry);
			}
		}
		

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			lock (hash.SyncRoot)
			{
				foreach (Entry entry in hash.Values)
				{
					object data = entry.Data;
					string str = data as string;
					// Non-string data is written as it is, even when Encrypt is set.
					if (entry.Encrypt && str != null)
					{
						data = new CipherText(str);
					}
					info.AddValue(entry.Name, data);
				}
			}
		}
		#endregion
		/// <summary>
		/// A single named setting. The name is fixed and must not be null; the other fields can be
		/// changed, and DisplayName and Description start out empty.
		/// </summary>
		public class Entry
		{
			readonly string name;
			private object data;
            private bool encrypt = false;
            private string displayName = string.Empty;
            private string description = string.Empty;
			public Entry(string name)
			{
				if (name == null)
				{
					throw new ArgumentNullException("name");
				}
				this.name = name;
			}
			public string Name
			{
				get
				{
					return name;
				}
			}
            public string DisplayName
            {
                get
                {
                    return displayName;
                }
                set
                {
                    displayName = value;
                }
            }
            public string Description
            {
                get
                {
                    return description;
                }
                set
                {
                    description = value;
                }
            }
			public object Data
			{
				get
				{
					return data;
				}
				set
				{
					data = value;
				}
			}
			public bool Encrypt
			{
				get
				{
					return encrypt;
				}
				set
				{
					encrypt = value;
				}
			}
		}
		/// <summary>
		/// Serializable holder that stores only the encrypted form of a string, under "text".
		/// GetPlainText recovers the plain text on demand, decrypting with the encryptor's default
		/// key.
		/// </summary>
		[Serializable] private class CipherText : ISerializable
		{
			readonly string text;

			private static string Encrypt(string text)
			{
				return SyriFen.Security.Cryptography.TripleDESEncryptor.Encrypt(text);
			}

			private static string Decrypt(string text)
			{
  			    byte[] key = SyriFen.Security.Cryptography.TripleDESEncryptor.DefaultEncryptionKey;
				return SyriFen.Security.Cryptography.TripleDESEncryptor.Decrypt(text,key);
			}
			
			public CipherText(string text)
			{
				this.text = Encrypt(text);
			}
			public CipherText(SerializationInfo info, StreamingContext context)
			{
				text = info.GetString("text");
			}
			public void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				info.AddValue("text", text);
			}
			public string GetPlainText()
			{
				return Decrypt(text);
			}
		}
	}
}
