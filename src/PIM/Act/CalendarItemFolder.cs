/*
 * One leaf calendar folder per Act database, named and identified by the database name plus
 * Calendar, e.g. Sales Calendar. Its items come from an ActivityItemCollection created once in the
 * constructor with the database's framework and false as the third argument. The folder reports
 * Shared scope, unlike the Personal address book folders.
 */
#region Using directives

using System.Collections;
using SyriFen.PIM.BaseClasses;

#endregion

namespace SyriFen.PIM.Act
{
	class CalendarItemFolder : BaseFolder
	{
		private const string ITEM_NAME = "Calendar";

		private readonly string name;
		private readonly IFolder parent;
		private readonly object framework;
		private readonly ActivityItemCollection col;

		public CalendarItemFolder(IFolder parent, Database db, IActServiceProvider svc)
		{
			name = db.Name;
			this.parent = parent;
			ID = PIMID.BuildID("act", db.Name + ' ' + ITEM_NAME);
			framework = db.Framework;
			col = new ActivityItemCollection(this, framework, false, svc);
		}

		#region Implementation of BaseFolder

		public override string Name
		{
			get
			{
				return name + ' ' + ITEM_NAME;
			}
		}

		public override bool Exists
		{
			get
			{
				return true;
			}
		}

		public override bool Available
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
			get
			{
				return FolderType.Calendar;
			}
		}

		public override FolderScope FolderScope
		{
			get
			{
				return FolderScope.Shared;
			}
		}

		/// <summary>
		/// No subfolders; each read returns a new empty array.
		/// </summary>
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
