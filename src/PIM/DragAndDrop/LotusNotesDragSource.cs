using System;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace SyriFen.PIM.DragAndDrop
{
	/// <summary>
	/// APIs to Lotus Notes 6
	/// </summary>
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class LotusNotesDragSource : System.ContextBoundObject, IDragSource
	{
		#region Message, Public Fields

		// Constants used to start the copying and pasting of contacts
		// When you drag a contact, it does not move it is copied
		// As expected see Notes 65CopyToTable
		protected const int Notes6Copy = 0x36B;
		/// <summary>
		/// WM_COMMAND ids sent to the Notes window; which one is used depends on the detected
		/// release.
		/// </summary>
		protected const int Notes6CopyToTable = 0x0A63;
		protected const int Notes65CopyToTable = 0x0AB2;
		protected const int Notes652CopyToTable = 0x0AB3;
		protected const int Notes5CopyLink = 0x7C57;

		#endregion

		#region Private Fields

		internal LotusNotes lotusNotes;

		// This is what Notes requires for the password
		protected string password;

		// This is the argument to events hooked up via the PENS framework
		protected DragEventArgs dragEvent;

		// This is the windows message as defined by Lotus
		// Its value depends on the version of Lotus
		protected int message;

		/// <summary>
		/// Set by subclasses; it is the signature the manager looks the source up by.
		/// </summary>
		[System.CLSCompliant(false)]
		protected string signature;

		// information about if the drag should be a copy drag or a link drag.
		protected DragDropEffects dragDropEffect;

		#endregion

		#region IDragSource Members

		string IDragSource.Application
		{
			get
			{
				return "Lotus";
			}
		}

		string IDragSource.Signature
		{
			get
			{
				return signature;
			}
		}

		DragEventArgs IDragSource.Event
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

		DragDropEffects IDragSource.RequiredEffect
		{
			get
			{
				return dragDropEffect;
			}
		}

		/// <summary>
		/// Empties the clipboard first, then asks Notes to put the dragged entry there, so
		/// GetDataFormat reads fresh text.
		/// </summary>
		public virtual void HandleDragEnter()
		{
			// Clear clip board keepting focus out for clipboard manager
			Clipboard.SetDataObject(string.Empty);

			// send message to notes to pass card to clipboard
			IntPtr notesHwnd = Win32.FindWindowEx(IntPtr.Zero, IntPtr.Zero, @"NOTES", null);
			// The Notes top-level window is found by its class name "NOTES".
			if(notesHwnd != IntPtr.Zero)
			{
				Win32.SendMessage(notesHwnd, (int)Win32.Msg.WM_COMMAND, message, 0);
			}
			else
			{
				throw new GeneralFailureException("Unable to acquire handle to Notes window!");
			}
		}

		/// <summary>
		/// Returns null when the Notes session cannot be set up; otherwise parses the clipboard
		/// text.
		/// </summary>
		IDragFormat IDragSource.GetDataFormat()
		{
			if(lotusNotes == null)
			{
				// Check the environment for Notes
				if(LotusNotes.Test(password))
				{
					lotusNotes = new LotusNotes(password);
				}
				else
				{
					return null;
				}
			}
			IDataObject dropData = Clipboard.GetDataObject();
			return new LotusNotesDragFormat
				(dropData.GetData(DataFormats.Text) as string,
					((IDragSource)this).Signature);
		}
		#endregion
	}
}
