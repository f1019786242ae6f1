/*
 * Recognises drags that carry the "cfDALUniqueIdArray" clipboard format as coming from "Act" and
 * turns their vCard payload into a VCardDragFormat. DragSourceManager sets Event before
 * GetDataFormat reads it. Unlike the other sources, this one asks for a Link effect rather than
 * Copy.
 */
using System;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class ACTDragSource : System.ContextBoundObject, IDragSource
	{
		internal const string SIGNATURE = "cfDALUniqueIdArray";
		private System.Windows.Forms.DragEventArgs dragEvent;

		#region IDragSource Members

		string IDragSource.Application
		{
			get
			{
				return "Act";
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
				return System.Windows.Forms.DragDropEffects.Link;
			}
		}

		void IDragSource.HandleDragEnter()
		{
		}

		IDragFormat IDragSource.GetDataFormat()
		{
			// The vCard arrives as a MemoryStream under its own clipboard format name, not under
			// the signature format.
			System.IO.MemoryStream ms = 
				dragEvent.Data.GetData("+//ISBN 1-887687-00-9::versit::PDI//vCard")
				as System.IO.MemoryStream;
			// Decodes the vCard bytes with the system code page, so non-ASCII characters are kept.
			string data = System.Text.Encoding.Default.GetString(ms.ToArray(), 0, (int)ms.Length);
			return new VCardDragFormat(data, ((IDragSource)this).Signature);
		}
		#endregion
	}
}
