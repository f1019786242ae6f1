/*
 * Base for mail messages. Subclasses fill the protected fields, and the mailbox interface reads
 * them, wrapping the arrays in new collections on each read. ToString builds one space-separated
 * string from the recipients, attachment names, sender, subject and body, in that order.
 */
using System;
using System.Collections;

namespace SyriFen.PIM.BaseClasses {

	using ItemChangedEventHandler = SyriFen.PIM.ItemChangedEventHandler;
    using SyriFen.Application;

	internal abstract class BaseMailboxItem : BaseItem, IMailboxItem {

		public sealed override string ToString() {

			ArrayList list = new ArrayList(32);
			
			foreach(SyriFen.Contacts.IEmail recipient in Recipients) {			
				list.Add(recipient.Label);
				list.Add(recipient.Email);
			}

			foreach(IAttachment attachment in Attachments) {			
				list.Add(attachment.Name);
			}

			// Originator has no initial value, so the sender is skipped when it is null; the
			// arrays start empty and need no check.
			SyriFen.Contacts.IEmail from = Originator;
			if(from != null) {
				list.Add(from.Label);
				list.Add(from.Email);
			}
			
			list.Add(Subject);
			list.Add(Content);
			
			return String.Join(" ", (string[]) list.ToArray(typeof(string)));
		}

		string IMailboxItem.Content { get { return Content; } }
		string IMailboxItem.Subject { get { return Subject; } }
		/// <summary>
		/// A new collection is built on every read, so each caller gets a fresh wrapper around the
		/// current array.
		/// </summary>
		AttachmentCollection IMailboxItem.Attachments { get { return new AttachmentCollection(Attachments); } }
		EmailCollection IMailboxItem.Recipients { get { return new EmailCollection(Recipients); } }
		SyriFen.Contacts.IEmail IMailboxItem.Originator { get { return Originator; } }

		public override string Name {
			get {
				return Subject;
			}
		}

		public sealed override ItemType ItemType {
			get {
				return ItemType.MailboxItem;
			}
		}

		protected string Content = string.Empty;
		protected string Subject = string.Empty;
		protected SyriFen.Contacts.IEmail Originator;
		protected IAttachment[] Attachments = new IAttachment[0];
		protected SyriFen.Contacts.IEmail[] Recipients = new SyriFen.Contacts.IEmail[0];
	}

}
