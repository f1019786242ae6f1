/*
 * Creates LotusNotes6DragSource from the registration parameters, which must be non-null because
 * its constructor throws ArgumentNullException otherwise.
 */
using System.Collections;

namespace SyriFen.PIM.DragAndDrop
{
	public class LotusNotes6DragSourceFactory : IDragSourceFactory
	{
		#region IDragSourceFactory Members

		public IDragSource Create(IDictionary parameters)
		{
			return new LotusNotes6DragSource(parameters);
		}
		public string Signature
		{
			get
			{
				return "Notes Private Data";
			}
		}
		#endregion
	}
}
