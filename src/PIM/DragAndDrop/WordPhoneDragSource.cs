/*
 * Treats drags offering the "Woozle" format as coming from Microsoft Word and reads their payload
 * as a plain string for WordPhoneDragFormat. No work happens on drag enter, and the drop uses the
 * Copy effect.
 */
using System;
using System.Windows.Forms;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class WordPhoneDragSource : System.ContextBoundObject, IDragSource
	{
		internal const string SIGNATURE = "Woozle";
		private System.Windows.Forms.DragEventArgs dragEvent;

		#region IDragSource Members

		string IDragSource.Application
		{
			get
			{
				return "Microsoft Word";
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
			// The direct cast throws if the data stored under the string type is not a string;
			// null passes through.
			string data = (string)dragEvent.Data.GetData(typeof(string));
			return new WordPhoneDragFormat(data, SIGNATURE);
		}
		#endregion
	}
}
