/*
 * A Lotus Notes drag source that picks its WM_COMMAND id from the installed Notes version on the
 * first HandleDragEnter, logging in with the "PASSWORD" parameter.
 */
using System;
using System.Collections;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class LotusNotes6DragSource : LotusNotesDragSource
	{
		internal const string SIGNATURE = "Notes Private Data";

		public LotusNotes6DragSource(IDictionary parameters)
		{
			if(parameters == null)
			{
				throw new ArgumentNullException("parameters");
			}
			this.password = parameters["PASSWORD"] as string;
			message = Notes65CopyToTable;
			signature = SIGNATURE;
			dragDropEffect = System.Windows.Forms.DragDropEffects.Copy;
		}

		public override void HandleDragEnter()
		{
			// When Notes cannot be tested or initialized, the method returns before
			// base.HandleDragEnter, so no command is sent to Notes.
			if(lotusNotes == null)
			{
				// Check the environment for Notes
				if(LotusNotes.Test(password))
				{
					lotusNotes = new LotusNotes(password);
					// Any other version, including 5 and the 0.0 returned for unknown releases,
					// keeps the Notes65CopyToTable default.
					if(lotusNotes.GetNotesVersion() == 6)
					{
						message = Notes6CopyToTable;
					}
					else if(lotusNotes.GetNotesVersion() == 6.5)
					{
						message = Notes65CopyToTable;
					}
					else if(lotusNotes.GetNotesVersion() == 6.52)
					{
						message = Notes652CopyToTable;
					}
				}
				else
				{
					return;
				}
			}
			base.HandleDragEnter ();
		}
	}
}
