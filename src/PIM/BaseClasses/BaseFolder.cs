/*
 * Base for PIM folders. Identity is the ID string, so equality and hashing agree across
 * subclasses, ToString shows the Name, and item searches are handed to CommonTools together with
 * this folder.
 */
using System.Collections;

namespace SyriFen.PIM.BaseClasses {
    using SyriFen.Application;
    internal abstract class BaseFolder : IFolder {

		protected string ID = string.Empty;

		public sealed override int GetHashCode() {
			return ID.GetHashCode();
		}

		/// <summary>
		/// Any IFolder with the same ID is equal, whatever its concrete class; two folders whose ID
		/// was never assigned share the initial value and so compare equal.
		/// </summary>
		public sealed override bool Equals(object obj) {
			IFolder folder = obj as IFolder;
			return (obj != null && folder != null && ID == folder.ID);
		}

		public sealed override string ToString() {
			return Name;
		}

		string IFolder.ID { get { return ID; } }
		string IFolder.Name { get { return Name; } }

		public IEnumerable FindItems(ItemFilter filter) {
			return CommonTools.GetEnumeration(this, filter);
		}

		public abstract string Name { get; }

		public abstract bool Exists { get; }

		public abstract bool Available { get; }

		/// <summary>
		/// Folders are not leaves unless a subclass says so.
		/// </summary>
		public virtual bool Leaf {
			get {
				return false;
			}
		}

		public abstract IFolder Parent { get; }

		public abstract FolderType FolderType { get; }

		public abstract FolderScope FolderScope { get; }

		public abstract ICollection Folders { get; }
		public abstract ICollection Items { get; }
	}

}
