using System;
using System.Windows.Forms;

namespace SyriFen.PIM.DragAndDrop
{
	/// <summary>
	/// The <code>GoldMineHelper</code> is a class that allows
	/// dynamically changing the state of GoldMine windows
	/// NOTE: for some reason the compiler refuses to enforce the
	/// no public constructors rules 
	/// </summary>
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class GoldMineHelper : System.ContextBoundObject
	{
		/// <summary>
		/// Drag state reported to the caller for each window message it passes in.
		/// </summary>
		public enum GMState
		{
			NoDrag,
			DragEnter,
			DragDrop
		}

		/// <summary>
		/// Shared across all callers; true between asking GoldMine to copy and the following hit
		/// test.
		/// </summary>
		private static bool isDragging;

		// Constants Used to tell GoldMine
		// which contact to place onto the clipboard
		private const int GOLDMINE_COPY_CONTACT = 0x082F;

		// Windows message recieved from GoldMine
		// to notifiy of changes in state during drag and drop
		private const int GOLDMINE_DRAG = 0x0461;

		private static DragEventArgs dragEvent;

		public static GMState HandleMessage(Message m)
		{
            // A GoldMine drag message starts a copy only once; repeats are ignored until the drag
            // ends.
            if(m.Msg == GOLDMINE_DRAG && !isDragging)
			{
				// Walks the GoldMine window tree to the contact browse window; any missing level
				// yields a zero handle there.
				IntPtr hwndGMFrame = Win32.FindWindow("GMFrame", null);
				IntPtr hwndMDIClient = Win32.FindWindowEx(hwndGMFrame, IntPtr.Zero, "MDIClient", null);
				IntPtr hwndContListing = Win32.FindWindowEx(hwndMDIClient, IntPtr.Zero, "ContListing", null);
				IntPtr hwndTabStrip = Win32.GetDlgItem(hwndContListing, 0);
				IntPtr hwndMin = Win32.FindWindowEx(hwndTabStrip, IntPtr.Zero, "gmWndBrowse", null);
				if(hwndMin == IntPtr.Zero)
				{
					throw new GeneralFailureException("Unable to acquire handle to GoldMine's contact window!");
				}
				// Posted, not sent, so GoldMine copies the contact while this thread keeps
				// running.
				Win32.PostMessage(hwndMin, (int)Win32.Msg.WM_COMMAND, GOLDMINE_COPY_CONTACT, 1);
				isDragging = true;
				return GMState.DragEnter;
			}
			else if(m.Msg == (int)Win32.Msg.WM_NCHITTEST && isDragging)
			{
				isDragging = false;
				return GMState.DragDrop;
			}
			return GMState.NoDrag;
		}

		public static DragEventArgs DragEvent
		{
			get
			{
				if(dragEvent == null)
				{
					// Built once; it carries only the "GoldMine Drag" format so the manager picks
					// the GoldMine source, whose data comes from the clipboard.
					dragEvent = new DragEventArgs(
						new DataObject("GoldMine Drag", string.Empty), 0, 0, 0, 
						DragDropEffects.Copy, DragDropEffects.None);
				}
				return dragEvent;
			}
		}
	}
}
