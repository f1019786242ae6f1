/*
 * Defines a serializable named event with a timestamp and a data object; this is what clients
 * signal and sinks queue. Custom serialization writes only the name.
 */
using System;
using System.Runtime.Serialization;

namespace SyriFen.DistributedEventService
{
	[Serializable]
	public class DistributedEvent : IDistributedEvent, ISerializable
	{
		public DistributedEvent()
		{
			// Builds a default name from the runtime type's full name followed by the object's
			// hash code.
			name = GetType() + base.GetHashCode().ToString();
		}

		public DistributedEvent(string name)
		{
			this.name = name;
		}

		#region Event Properties

		private object data;
		public DateTime EventTime
		{
			get
			{
				return eventTime;
			}
			set
			{
				eventTime = value;
			}
		}
		private DateTime eventTime;


		/// <summary>
		/// The the data of the event. This enable handlers to add custom data the the event.
		/// </summary>
		public virtual object Data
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

		private string name = "";
		/// <summary>
		/// Gets or sets the name of the event.
		/// </summary>
		public virtual string Name
		{
			get
			{
				// A null name, whether from the constructor or the setter, is replaced by an empty
				// string on first read.
				if (name == null)
				{
					name = "";
				}

				return name;
			}

			set
			{
				name = value;
			}
		}
		#endregion

		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("name", name);
		}

		protected DistributedEvent(SerializationInfo info, StreamingContext context)
			:
			this()
		{
			try
			{
				// The name already holds the generated default from this(); if the "name" entry is
				// missing, the exception is swallowed and that default remains.
				name = info.GetString("name");
			}
			catch (SerializationException) { }
		}
		#endregion
	}
}
