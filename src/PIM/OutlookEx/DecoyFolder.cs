/*
 * Acts as an empty placeholder folder with a fixed ID. It is never available and does not exist,
 * has no name, parent, child folders or items, and has an unknown scope.
 */
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Summary description for DecoyFolder.
	/// </summary>
	internal class DecoyFolder : BaseFolder
	{
		public DecoyFolder ()
		{
			ID = PIMID.BuildID ( Constants.SourceName, @"Folder/Decoy" );
		}

		#region IFolder Members

		public override bool Available
		{
			get
			{
				return false;
			}
		}

		public override bool Exists
		{
			get
			{
				return false;
			}
		}

		public override System.Collections.ICollection Folders
		{
			get
			{
				// Returns the shared empty collection, so callers can enumerate it without null
				// checks.
				return Tools.EmptyCollection;
			}
		}

		public override FolderScope FolderScope
		{
			get
			{
				return FolderScope.Unknown;
			}
		}

		public override FolderType FolderType
		{
			get
			{
				return FolderType.General;
			}
		}

		public override System.Collections.ICollection Items
		{
			get
			{
				return Tools.EmptyCollection;
			}
		}

		public override string Name
		{
			get
			{
				return "";
			}
		}

		public override IFolder Parent
		{
			get
			{
				return null;
			}
		}

		#endregion
	}
}
