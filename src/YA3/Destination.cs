using System;
using System.Resources;
using System.Runtime.Serialization;

using SyriFen.Library;

namespace SyriFen.YA3
{
	/// <summary>
	/// A named number that calls may be forwarded to. A destination whose name comes from a
	/// string resource keeps the resource tag, so TranslateName can show the name in the current
	/// language.
	/// </summary>
	[Serializable]
	public class Destination : ISerializable, IComparable
	{
		private static ResourceManager resourceManager;

		private string name;
		private string number;
		private string stringResourceTag;

		static Destination()
		{
			resourceManager = ResourceHelper.GetResourceManager();
		}

		public Destination(string name, string number)
		{
			this.name = name;
			this.number = number;
			this.stringResourceTag = string.Empty;
		}

		/// <summary>
		/// This protected constructor implements ISerializable.
		/// </summary>
		protected Destination(SerializationInfo info, StreamingContext context)
		{
			try{this.name = info.GetString("name");}catch (SerializationException){}
			try{this.number = info.GetString("number");}catch (SerializationException){}
			try{this.stringResourceTag = info.GetString("stringResourceTag");}catch (SerializationException){}
		}

		/// <summary>
		/// This implements ISerializable.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("name", this.name);
			info.AddValue("number", this.number);
			info.AddValue("stringResourceTag", this.stringResourceTag);
		}

		public string Name
		{
			get { return this.name; }
			set { this.name = value; }
		}

		public string Number
		{
			get { return this.number; }
			set { this.number = value; }
		}

		/// <summary>
		/// The string resource the name is loaded from; empty for a name the user typed.
		/// </summary>
		public string StringResourceTag
		{
			get { return this.stringResourceTag; }
			set
			{
				this.stringResourceTag = value;
				TranslateName();
			}
		}

		/// <summary>
		/// Reloads the name from its string resource in the current language.
		/// </summary>
		public void TranslateName()
		{
			if (this.stringResourceTag != null && this.stringResourceTag.Length > 0)
			{
				this.name = LocalizationHelper.LoadString(this.stringResourceTag, resourceManager);
			}
		}

		/// <summary>
		/// Destinations with the same name and number are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			Destination other = obj as Destination;
			if (other == null)
				return false;
			return string.Equals(this.name, other.name) && string.Equals(this.number, other.number);
		}

		public override int GetHashCode()
		{
			return (this.name == null ? 0 : this.name.GetHashCode()) ^ (this.number == null ? 0 : this.number.GetHashCode());
		}

		/// <summary>
		/// Destinations sort by name.
		/// </summary>
		public int CompareTo(object obj)
		{
			Destination other = obj as Destination;
			if (other == null)
				return 1;
			return string.Compare(this.name, other.name, StringComparison.CurrentCultureIgnoreCase);
		}

		/// <summary>
		/// The name is what the destination lists show.
		/// </summary>
		public override string ToString()
		{
			return this.name;
		}
	}
}
