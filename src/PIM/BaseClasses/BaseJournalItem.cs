/*
 * Base for journal entries. Subclasses fill the subject, content and recipients, the journal
 * interface reads them back, and ToString joins them with spaces.
 */
using System;
using System.Collections;

namespace SyriFen.PIM.BaseClasses {

	using ItemChangedEventHandler = SyriFen.PIM.ItemChangedEventHandler;
    using SyriFen.Application;

	internal abstract class BaseJournalItem : BaseItem, IJournalItem {

		public sealed override string ToString() {		

			ArrayList list = new ArrayList(32);

			// Name returns Subject unless it is overridden, so by default the subject appears
			// twice in the joined text.
			list.Add(Name);
			list.Add(Subject);
			list.Add(Content);
			
			foreach(SyriFen.Contacts.IEmail recipient in Recipients) {			
				list.Add(recipient.Label);
				list.Add(recipient.Email);
			}

			return String.Join(" ", (string[]) list.ToArray(typeof(string)));
		}

		string IJournalItem.Content { get { return Content; } }
		string IJournalItem.Subject { get { return Subject; } }
		/// <summary>
		/// Each read builds a new EmailCollection around the array.
		/// </summary>
		EmailCollection IJournalItem.Recipients { get { return new EmailCollection(Recipients); } }

		public override string Name {
			get {
				return Subject;
			}
		}

		public sealed override ItemType ItemType {
			get {
				return ItemType.JournalItem;
			}
		}

		protected string Content = string.Empty;
		protected string Subject = string.Empty;
		protected SyriFen.Contacts.IEmail[] Recipients = new SyriFen.Contacts.IEmail[0];
	}
}
