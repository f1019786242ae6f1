/*
 * Acts as an empty placeholder item with a fixed ID, no folder and an empty name. It cannot be
 * displayed, does not exist and is never deleted.
 */
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Summary description for DecoyItem.
	/// </summary>
	internal class DecoyItem : BaseItem
	{
		public DecoyItem ()
		{
			ID = PIMID.BuildID ( Constants.SourceName, @"Item/Decoy" );
		}

		#region IItem Members

		public override bool CanDisplay
		{
			get
			{
				return false;
			}
		}

		public override bool Deleted
		{
			get
			{
				return false;
			}
		}

		public override bool Display ()
		{
			return false;
		}

		public override bool Exists
		{
			get
			{
				return false;
			}
		}

		public override IFolder Folder
		{
			get
			{
				return null;
			}
		}

		public override string Name
		{
			get
			{
				return "";
			}
		}

		public override string ToString ()
		{
			// Returns an empty string so display code shows nothing for the placeholder.
			return "";
		}

		#endregion
	}
}
