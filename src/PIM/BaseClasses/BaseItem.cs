/*
 * Root of all PIM items. Identity is the ID string, which drives Equals and GetHashCode. The
 * remaining members give neutral defaults for subclasses to override: permanent, unnamed, of
 * unknown type and not displayable.
 */
using System;

namespace SyriFen.PIM.BaseClasses {
	using ItemChangedEventHandler = SyriFen.PIM.ItemChangedEventHandler;
    using SyriFen.Application;

	internal abstract class BaseItem : IItem {

		/// <summary>
		/// ID has no initial value, so a subclass must set it before the item is hashed; calling
		/// GetHashCode on a null string throws.
		/// </summary>
		public sealed override int GetHashCode() {
			return ID.GetHashCode();
		}

		public sealed override bool Equals(object obj) {
			IItem item = obj as IItem;
			// Items of different kinds compare equal when their IDs match, because only the ID is
			// checked.
			return (item != null && ID == item.ID);
		}

		public abstract override string ToString();

		string IItem.ID { get { return ID; } }
		protected string ID;

		public virtual bool Permanent {
			get {
				return true;
			}
		}

		public virtual string Name {
			get {
				return "";
			}
		}

		public virtual ItemType ItemType {
			get {
				return ItemType.Unknown;
			}
		}

		public abstract IFolder Folder { get; }

		public abstract bool Exists { get; }
		public abstract bool Deleted { get; }

		DateTime IItem.Date { get { return Date; } }

		protected DateTime Date = DateTime.MinValue;

		public virtual bool CanDisplay {
			get {
				return false;
			}
		}

		public virtual bool Display() {
			return false;
		}
		/// <summary>
		/// The accessors are empty, so subscriptions do nothing unless a subclass overrides the
		/// event.
		/// </summary>
		public virtual event ItemChangedEventHandler Changed { add {} remove{} }
	}

}
