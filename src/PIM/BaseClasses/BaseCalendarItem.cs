/*
 * Base for calendar entries. Subclasses fill the subject, body, location, organizer and
 * recipients, the calendar interface reads them back, and ToString joins them into one
 * space-separated string. Name is the subject but can still be overridden, while the item type is
 * fixed.
 */
using System;
using System.Collections;

namespace SyriFen.PIM.BaseClasses {
	using ItemChangedEventHandler = SyriFen.PIM.ItemChangedEventHandler;
	using Email = SyriFen.Contacts.Email;
    using SyriFen.Application;

	internal abstract class BaseCalendarItem : BaseItem, ICalendarItem {

		public sealed override string ToString() {

			ArrayList list = new ArrayList(32);

			list.Add(Subject);
			list.Add(Location);
			list.Add(Content);
			// Organizer is dereferenced without a null check; it starts as a blank Email, so a
			// subclass that never sets it still produces text.
			list.Add(Organizer.Label);
			list.Add(Organizer.Email);

			foreach(SyriFen.Contacts.IEmail recipient in Recipients) {			
				list.Add(recipient.Label);
				list.Add(recipient.Email);
			}

			return String.Join(" ", (string[]) list.ToArray(typeof(string)));
		}

		string ICalendarItem.Subject { get { return Subject; } }
		string ICalendarItem.Content { get { return Content; } }
		string ICalendarItem.Location { get { return Location; } }
		SyriFen.Contacts.IEmail ICalendarItem.Organizer { get { return Organizer; } }
		/// <summary>
		/// A new EmailCollection wraps the array on every read.
		/// </summary>
		EmailCollection ICalendarItem.Recipients { get { return new EmailCollection(Recipients); } }

		public override string Name {
			get {
				return Subject;
			}
		}

		public sealed override ItemType ItemType {
			get {
				return ItemType.CalendarItem;
			}
		}

		protected string Subject = string.Empty;
		protected string Content = string.Empty;
		protected string Location = string.Empty;
		protected SyriFen.Contacts.IEmail Organizer = new Email("", "");
		protected SyriFen.Contacts.IEmail[] Recipients = new SyriFen.Contacts.IEmail[0];
	}
}
