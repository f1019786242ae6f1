/*
 * Base for notes: the display name serves as Name, and ToString joins Name and Content with a
 * space, so a note named "Groceries" with content "milk" gives "Groceries milk".
 */
using System;

namespace SyriFen.PIM.BaseClasses {
	using ItemChangedEventHandler = SyriFen.PIM.ItemChangedEventHandler;
    using SyriFen.Application;

	internal abstract class BaseNotepadItem : BaseItem, INotepadItem {

		public sealed override string ToString() {

			// This uses Name rather than DisplayName, so a subclass override of Name is reflected
			// in the text.
			string[] list = {
								Name,
								Content							
							};

			return String.Join(" ", list);
		}

		string INotepadItem.Content { get { return Content; } }

		public override string Name {
			get {
				return DisplayName;
			}
		}

		public sealed override ItemType ItemType {
			get {
				return ItemType.NotepadItem;
			}
		}

		protected string Content = string.Empty;
		protected string DisplayName = string.Empty;
	}
}
