/*
 * Creates GoldMineDragSource instances; Signature equals the format GoldMineHelper.DragEvent
 * places in its synthetic data object.
 */
using System.Collections;

namespace SyriFen.PIM.DragAndDrop
{
	public class GoldMineDragSourceFactory : IDragSourceFactory
	{
		#region IDragSourceFactory Members

		public IDragSource Create(IDictionary parameters)
		{
			return new GoldMineDragSource();
		}
		public string Signature
		{
			get
			{
				return "GoldMine Drag";
			}
		}
		#endregion
	}
}
