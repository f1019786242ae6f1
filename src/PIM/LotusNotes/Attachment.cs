/*
 * Wraps a Notes embedded object as an attachment that reports its name and can extract itself to a
 * file path; reading it as a stream is not offered.
 */
using System;
using System.IO;
using Domino;
using SyriFen.Application;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
	internal class Attachment : IAttachment
	{
		private readonly string name;
		private readonly NotesEmbeddedObject item;
		
		public Attachment(NotesEmbeddedObject item)
		{
			// A null item leaves both fields null and only logs an error, so Name then returns
			// null.
			if (item != null)
			{
				name = item.Name;
				this.item = item;
			}
			else
			{
				Log.LogError(Constants.PIM, Constants.AttachmentError);
			}
		}
		
		#region Attachment properties
		public string Name
		{
			get
			{
				return name;
			}
		}

        #endregion

        #region implement abstract functions

       
		public void Copy(string target)
		{
			try
			{
				item.ExtractFile(target);
			}
			catch(Exception ex)
			{
				// Any failure during extraction reaches callers as GeneralFailureException, with
				// the original exception kept as the inner one.
				throw new GeneralFailureException(Constants.Unable_to_copy_file, ex);
			}
		}	
		#endregion
// not implemented
		#region IAttachment Members

		/// <summary>
		/// Opens the attachment as a read-only stream.
		/// </summary>
		/// <returns></returns>
		public Stream Open()
		{
			throw new NotSupportedException(Constants.This_method_is_not_implemented_for_Lotus_Notes);
		}

		#endregion
	}
}
