using System;

namespace SyriFen.Contacts
{
	/// <summary>
	/// List item for one group; its children are the group's contacts and subgroups.
	/// </summary>
	[Serializable]
	public class GroupItem:ContactManagerItem
	{
		private IGroup group = new Group();
		public IGroup Group{ get{ return group; } set{ group=value; } }
		public GroupItem(IGroup group):base(ContactManagerItemType.Group)
		{ this.group = group; }
		public GroupItem():base(ContactManagerItemType.Group)
		{ group = new Group(); }
	}
}
