/*
 * Decides which folders and items a scan takes in. IncludeFolder and IncludeItem test them against
 * optional lists of folder types, folder scopes and item types, which are set through the Filter
 * methods. Recursive and Cancel are plain flags, read back through IsRecursive and IsCanceled.
 */
using System;
namespace SyriFen.PIM
{
	public class ItemFilter
	{
		private System.Type[] ItemTypes;
		private FolderType[] FolderTypes;
        private FolderScope[] FolderScope;
		private bool _Recursive;
		private bool _Cancel;
		public void FilterItemTypes(System.Type[] types)
		{
			ItemTypes = types;
		}
		public void FilterFolderTypes(FolderType[] types)
		{
			FolderTypes = types;
		}
        public void FilterFolderScope(FolderScope[] scope)
        {
            FolderScope = scope;
        }
		public bool Cancel
		{
			get
			{
				return _Cancel;
			}
			set
			{
				_Cancel = value;
			}
		}
		public bool Recursive
		{
			get
			{
				return _Recursive;
			}
			set
			{
				_Recursive = value;
			}
		}
		public bool IsRecursive
		{
			get
			{
				return Recursive;
			}
		}
		public bool IsCanceled
		{
			get
			{
				return Cancel;
			}
		}
		bool TestFolderType(IFolder folder)
		{
			// A null list means no restriction and passes every folder. An empty list passes none,
			// because the loop never finds a match.
			if(FolderTypes != null)
			{
				foreach(FolderType type in FolderTypes)
				{
					if(type == folder.FolderType)
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}
        bool TestFolderScope(IFolder folder)
        {
            if (FolderScope != null)
            {
                foreach (FolderScope scope in FolderScope)
                {
                    if (scope == folder.FolderScope)
                    {
                        return(true);
                    }
                }
                return(false);
            }
            return(true);
        }
		public virtual bool IncludeFolder(IFolder folder)
		{
			// A null folder is rejected before either test reads its properties.
			return(folder != null && TestFolderType(folder) && TestFolderScope(folder));
		}
		public virtual bool IncludeItem(IItem item)
		{
			if (item == null)
				return false;
			if(ItemTypes != null)
			{
				foreach(Type type in ItemTypes)
				{
					// IsInstanceOfType also matches subclasses and implemented interfaces, so
					// listing an interface admits every item that implements it.
					if (type.IsInstanceOfType(item))
					{
						return true;
					}
				}
				return false;
			}
			return true;
		}
	}
}
