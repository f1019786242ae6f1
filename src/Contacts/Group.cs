using System;

namespace SyriFen.Contacts
{
	/// <summary>
	/// A group of contacts. A new group carries InvalidID until the ContactManager stores it.
	/// </summary>
	[Serializable]
	public class Group:IGroup, ICloneable, IComparable
	{
		private int id = Constants.InvalidID;
		private string name = "";
		private GroupType groupType = GroupType.Unspecified;
		private int accountId = Constants.InvalidID;

		public Group() : this(Constants.InvalidID, "") {}
		public Group(int id) : this(id, "") {}
		public Group(string name) : this(Constants.InvalidID, name) {}
		public Group(int id, string name) : this(id, name, GroupType.Unspecified) {}
		public Group(int id, string name, GroupType groupType) : this(id, name, groupType, Constants.InvalidID) {}
		public Group(int id, string name, GroupType groupType, int accountId)
		{
			this.id = id;
			((IGroup) this).Name = name;
			this.groupType = groupType;
			this.accountId = accountId;
		}

		/// <summary>
		/// Groups sort by name (ContactManager.GetGroups lists them so).
		/// </summary>
		public int CompareTo(object other)
		{
			return string.Compare(this.name, ((IGroup) other).Name, StringComparison.CurrentCulture);
		}

		public string Name
		{
			get{ return name; }
			set{ name = (value == null) ? "" : value.Substring(0, Math.Min(value.Length, Limits.GroupName)); }
		}
		public GroupType GroupType
		{
			get{ return groupType; }
			set{ groupType = value; }
		}
		public int ID
		{
			get{ return id; }
			set{ id = value; }
		}
		public int AccountId
		{
			get{ return accountId; }
			set{ accountId = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;
			Group other = (Group) obj;
			return id == other.id && Object.Equals(name, other.name)
				&& groupType == other.groupType && accountId == other.accountId;
		}
		/// <summary>
		/// Reference-based hash, as for Contact.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public override string ToString()
		{
			return name;
		}

		public object Clone()
		{
			return new Group(id, name, groupType, accountId);
		}
	}
}
