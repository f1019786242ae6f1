/*
 * Groups calendar folders under one top-level node with a fixed name and ID. It starts empty,
 * gains children only through AddFolder, and holds no items of its own.
 */
using System.Collections;
using Domino;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
	internal class CalendarRootFolder : BaseFolder
	{
		private readonly IFolder parent;
		private readonly string name;
        private readonly ArrayList folders;
        
        #region constructors

		public CalendarRootFolder(IFolder parent) 
		{
           
			this.parent = parent;
			name = Constants.Calendars;
			ID = PIMID.BuildID(Constants.SourceName, Constants.Calendars);
            folders = new ArrayList();
		}
        #endregion

        #region properties and functions

        public override bool Available
		{
			get
			{
				return true;
			}
		}

		public override bool Exists
		{
            get { return true; }
		}

		public override ICollection Folders
		{
            // Returns the live list, so folders added later appear to anyone already holding this
            // collection.
            get { return folders; }
		}

		public override FolderScope FolderScope
		{
            get { return FolderScope.Global; }
		}

		public override FolderType FolderType
		{
			get 
            {
                return FolderType.Calendar; 
            }
		}

		public override ICollection Items
		{
            get { return new IItem[0]; }
		}

		public override bool Leaf
		{
			get
			{
				// True until the first AddFolder call, then false from then on, because no member
				// removes folders.
				return folders.Count == 0;
			}
		}

		public override string Name
		{
			get
			{
				return name;
			}
		}

		public override IFolder Parent
		{
            get { return parent; }
		}

		internal void AddFolder(IFolder folder)
		{
		    // There is no null or duplicate check, so the same folder can be added twice.
		    folders.Add(folder);
		}

		#endregion
	}
}
