using System;
using System.Collections;

namespace SyriFen.CorporateDirectory
{
	/// <summary>
	/// A group of contacts in the directory hierarchy.
	/// </summary>
	public class ContactGroup
	{
		/// <summary>
		/// A node in the group tree; parent and child links must be kept in step by whoever builds
		/// the tree.
		/// </summary>
		public string Guid;
		public string DisplayName;
		public ArrayList Contacts;
		public ContactGroup ParentGroup;
		public ArrayList ChildGroups;
		public ContactGroup()
		{
		}
	}
}
