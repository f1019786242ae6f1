using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Library;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	/// GroupMenuItem corresponds to a ContactTreeBranch.
	/// ContactTreeBranch can't be used for MenuItems because it
	/// is only a lightweight object for drawing the control.
	/// GroupMenuItem is the heavyweight.
	/// </summary>
	public class GroupMenuItem : MenuFormMenuItem
	{
		public static string RootGroupName;

		public ContactTreeGroupItem ContactTreeGroupItem;

		/// <summary>
		/// The group's own name is the initial text; the two root groups are relabelled below.
		/// </summary>
		public GroupMenuItem(ContactTreeGroupItem group) : base(group.pimGroup.Name)
		{
			// The localized root name is loaded once and shared by all items.
			if(RootGroupName == null)
			{
				RootGroupName = LocalizationHelper.LoadString("rootgroupname", ResourceHelper.GetResourceManager());
				if(RootGroupName == null || RootGroupName.Length == 0)
				{
					RootGroupName = LocalizationHelper.LoadString("rootgroupname", ResourceHelper.GetResourceManager());
				}
			}
			// Both the personal and the corporate root show the same localized label.
			if(	group.pimGroup.Name == Globals.PersonalContactsRootName ||
				group.pimGroup.Name == Globals.CorporateContactsRootName)
			{
				this.Text = RootGroupName;
			}
			this.ContactTreeGroupItem = group;
		}

		/// <summary>
		/// Clones a menu
		/// </summary>
		/// <param name="item">Menu to clone</param>
		protected void CloneMenu(GroupMenuItem item)
		{
			base.CloneMenu(item);
			this.ContactTreeGroupItem = item.ContactTreeGroupItem;
		}

		/// <summary>
		/// Clones Menu
		/// </summary>
		/// <returns>A clone of this menu</returns>
		public override MenuItem CloneMenu()
		{
			// The new item gets the same group and is then filled from this one through the
			// protected overload.
			GroupMenuItem clone = new GroupMenuItem(this.ContactTreeGroupItem);
			clone.CloneMenu(this);

			return clone;
		}
		
		/// <summary>
		/// Sets referenced to this group to null after
		/// the group has been deleted.  Otherwise, the
		/// reference may still hang around.
		/// </summary>
		public void DoDispose()
		{
			// Drops the link to the tree branch so a deleted group's branch is not kept alive by
			// this menu item.
			this.ContactTreeGroupItem = null;
			this.Dispose(true);
		}
	}
}
