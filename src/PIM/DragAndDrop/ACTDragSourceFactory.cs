/*
 * Builds ACTDragSource instances; Signature must match ACTDragSource.SIGNATURE, since
 * DragSourceManager files the factory under it.
 */
using System.Collections;

namespace SyriFen.PIM.DragAndDrop
{
	public class ACTDragSourceFactory : IDragSourceFactory
	{
		#region IDragSourceFactory Members

		public IDragSource Create(IDictionary parameters)
		{
			return new ACTDragSource();
		}

		public string Signature
		{
			get
			{
				return "cfDALUniqueIdArray";
			}
		}

		#endregion
	}
}
