/*
 * Wraps an IList as a read-only collection typed to IAttachment. Every member forwards to the
 * wrapped list, so the count, enumeration, copying and synchronization all come from that list.
 */
using System;
using System.Collections;

namespace SyriFen.PIM
{
  	public class AttachmentCollection : ICollection
	{
		IList Attachments;

		public AttachmentCollection()
		{
			Attachments = new ArrayList();
		}

		/// <summary>
		/// The list is stored by reference and never copied, so later changes made through it show
		/// up here.
		/// </summary>
		public AttachmentCollection(IList attachments)
		{
			Attachments = attachments;
		}

		public void CopyTo(IAttachment[] array, int index)
		{
			Attachments.CopyTo(array, index);
		}

		public IAttachment this[int index]
		{
			get
			{
				// This cast throws InvalidCastException when the element at index is not an
				// IAttachment.
				return (IAttachment)Attachments[index];
			}
		}

		#region ICollection Members

		public bool IsSynchronized
		{
			get { return Attachments.IsSynchronized; }
		}

		public int Count
		{
			get { return Attachments.Count; }
		}

		public void CopyTo(Array array, int index)
		{
			Attachments.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get { return Attachments.SyncRoot; }
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return Attachments.GetEnumerator();
		}

		#endregion
	}
}
