/*
 * Creates AddressBookDragSource instances and ignores parameters; Signature matches
 * AddressBookDragSource.SIGNATURE, the key DragSourceManager registers it under.
 */
using System.Collections;

namespace SyriFen.PIM.DragAndDrop
{
	public class AddressBookDragSourceFactory : IDragSourceFactory
	{
		#region IDragSourceFactory Members

		public IDragSource Create(IDictionary parameters)
		{
			return new AddressBookDragSource();
		}
		public string Signature
		{
			get
			{
				return "WABFlatBuffer";
			}
		}
		#endregion
	}
}
