using System;

namespace SyriFen.Licensing
{
	/// <summary>
	/// A licensed product feature. A new feature is enabled and has no seats until a licence
	/// says otherwise.
	/// </summary>
	[Serializable]
	public class Feature : IFeature
	{
		private int id;
		private string name;
		private string description;
		private bool enabled = true;
		private int seats;

		public Feature(int id, string name, string description)
		{
			this.id = id;
			this.name = name;
			this.description = description;
		}

		/// <summary>
		/// Used when a feature is read back from licence text.
		/// </summary>
		public Feature(int id, string name, string description, bool enabled, int seats)
			: this(id, name, description)
		{
			this.enabled = enabled;
			this.seats = seats;
		}

		#region IFeature Members
		public int ID
		{
			get
			{
				return id;
			}
		}

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string Description
		{
			get
			{
				return description;
			}
		}

		public bool Enabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}

		public int Seats
		{
			get
			{
				return seats;
			}
		}
		#endregion
	}
}
