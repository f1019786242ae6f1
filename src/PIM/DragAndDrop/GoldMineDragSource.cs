/*
 * Handles drags flagged with the "GoldMine Drag" format by reading contact text from the system
 * clipboard rather than from the drag event itself. GoldMineHelper posts GoldMine the copy-contact
 * command when a drag starts, so the clipboard holds the contact by the time GetDataFormat runs.
 */
using System;
using System.Windows.Forms;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class GoldMineDragSource : System.ContextBoundObject, IDragSource
	{
		internal const string SIGNATURE = "GoldMine Drag";
		private System.Windows.Forms.DragEventArgs dragEvent;

		#region IDragSource Members

		string IDragSource.Application
		{
			get
			{
				return "GoldMine";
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
			IDataObject dropData = Clipboard.GetDataObject();
			string data = dropData.GetData(DataFormats.Text) as string;			
			// Unlike the other sources, this one passes no signature to the format.
			IDragFormat dataFormat = new GoldMineDragFormat(data);
			return dataFormat;
		}
		#endregion
	}
}
