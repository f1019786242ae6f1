/*
 * Presents one database's meetings view as a leaf calendar folder whose items are CalendarItem
 * objects. The constructor does all the Notes work and builds the name, collection and ID; the
 * properties only return what it stored, with no subfolders.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Domino;
using SyriFen.Application;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
	internal class CalendarItemFolder : BaseFolder
	{
		private readonly string name;
		private readonly IFolder parent;
		private readonly ItemCollection col;

		public CalendarItemFolder(IDatabase db, IFolder parent)
		{
			this.parent = parent;
			name = Constants.Calendar + "-" + db.Title;
			try
			{
				NotesView view = db.GetView(Constants.CalendarViewKey);
				col = new ItemCollection(view, this, typeof(CalendarItem));
				// The ID keeps the view URL from its tenth character on; a URL shorter than nine
				// characters makes Substring throw, and the general catch below logs and rethrows
				// that.
				ID = PIMID.BuildID(Constants.SourceName, view.NotesURL.Substring(9));
			}
			catch(COMException ex)
			{
				// COM failures and other exceptions are logged under different contexts, but both
				// are rethrown, so a folder without a collection or ID is never returned.
				Log.LogError(Constants.PIM, "Failed to get Calendar view",ex);
				throw;
			}
			catch(Exception ex)
			{
				Log.LogException("CalendarItemFolder", ex);
				throw;
			}
		}

		#region implement abstract members
		public override bool Available
		{
			get
			{
				return true;
			}
		}

		public override FolderScope FolderScope
		{
			get
			{
				return FolderScope.Global;
			}
		}

		public override ICollection Folders
		{
			get
			{
				return new IFolder[0];
			}
		}

		public override ICollection Items
		{
			get
			{
				return col;
			}
		}

		public override bool Exists
		{
			get
			{
				return true;
			}
		}

		public override IFolder Parent
		{
			get
			{
				return parent;
			}
		}

		public override FolderType FolderType
		{
            get { return FolderType.Calendar; }
		}

		public override string Name
		{
			get
			{
				return name;
			}
		}

		public override bool Leaf
		{
			get
			{
				return true;
			}
		}
        #endregion
	}
}
