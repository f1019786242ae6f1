using System;
using System.Collections;
using System.Runtime.Serialization;

namespace SyriFen.Library
{
	/// <summary>
	/// Named values kept in a SOAP file: Load reads them, Save writes them.
	/// </summary>
	public class Store : IStore
	{
		private bool initialized;
		private Hashtable data;
		private readonly string fileName;
		private SerializationBinder soapBinder;

		public Store(string fileName)
		{
			this.fileName = fileName == null ? String.Empty : fileName;
		}

		protected bool Initialized
		{
			get { return initialized; }
			set { initialized = value; }
		}

		/// <summary>
		/// Binds the saved types when the file is loaded.
		/// </summary>
		public SerializationBinder SoapBinder
		{
			get { return soapBinder; }
			set { soapBinder = value; }
		}

		public void Load()
		{
			lock (this)
			{
				data = PersistData.Load(fileName, soapBinder) as Hashtable;
				if (data == null)
				{
					data = new Hashtable();
				}
				initialized = true;
			}
		}

		public void Save()
		{
			lock (this)
			{
				if (initialized)
				{
					PersistData.Save(fileName, data);
				}
			}
		}

		public void Remove(string key)
		{
			lock (this)
			{
				if (!initialized)
				{
					throw new InvalidOperationException("The store is not loaded.");
				}
				data.Remove(key);
			}
		}

		public object this[string key]
		{
			get
			{
				lock (this)
				{
					if (!initialized)
					{
						throw new InvalidOperationException("The store is not loaded.");
					}
					return data[key];
				}
			}
			set
			{
				lock (this)
				{
					if (!initialized)
					{
						throw new InvalidOperationException("The store is not loaded.");
					}
					data[key] = value;
				}
			}
		}
	}
}
