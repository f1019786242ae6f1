/*
 * Creates OutlookDragSource instances and ignores parameters; Signature matches the source's
 * "RenPrivateSourceFolder" constant, which DragSourceManager uses as the table key.
 */
using System.Collections;

namespace SyriFen.PIM.DragAndDrop
{
	public class OutlookDragSourceFactory : IDragSourceFactory
	{
		#region IDragSourceFactory Members

		public IDragSource Create(IDictionary parameters)
		{
			return new OutlookDragSource();
		}
		public string Signature
		{
			get
			{
				return "RenPrivateSourceFolder";
			}
		}
		#endregion
	}
}
