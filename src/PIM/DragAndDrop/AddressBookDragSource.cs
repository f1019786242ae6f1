/*
 * Reads address-book contacts from a drag, preferring the "WABFlatBuffer" stream and falling back
 * to plain text. Event must be set before GetDataFormat is called, and the drag uses the Copy
 * effect.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class AddressBookDragSource : System.ContextBoundObject, IDragSource
	{
		internal const string SIGNATURE = "WABFlatBuffer";
		private System.Windows.Forms.DragEventArgs dragEvent;

		#region IDragSource Members

		string IDragSource.Application
		{
			get
			{
				return "Outlook";
			}
		}

		string IDragSource.Signature
		{
			get
			{
				return SIGNATURE;
			}
		}

		System.Windows.Forms.DragEventArgs IDragSource.Event
		{
			get
			{
				return dragEvent;
			}
			set
			{
				dragEvent = value;
			}
		}

		System.Windows.Forms.DragDropEffects IDragSource.RequiredEffect
		{
			get
			{
				return System.Windows.Forms.DragDropEffects.Copy;
			}
		}

		void IDragSource.HandleDragEnter()
		{
		}

		IDragFormat IDragSource.GetDataFormat()
		{
			string signature = ((IDragSource)this).Signature;
			// The as-cast yields null when the format is absent or is not a Stream, and that null
			// selects the text path.
			Stream wabData = dragEvent.Data.GetData(SIGNATURE) as Stream;
			if(wabData != null)
			{
				return new AddressBookEnhancedDragFormat(wabData, signature);
			}
			else
			{
				string data = dragEvent.Data.GetData(DataFormats.Text) as string;
				// Both branches pass the same signature, so either format reports the address-book
				// source.
				return new AddressBookDragFormat(data, signature);
			}
		}
		#endregion
	}
}
