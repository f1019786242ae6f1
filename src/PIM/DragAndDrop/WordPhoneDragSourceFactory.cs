/*
 * Creates WordPhoneDragSource instances and ignores parameters; Signature must equal
 * WordPhoneDragSource.SIGNATURE for DragSourceManager lookups to find it.
 */
using System.Collections;

namespace SyriFen.PIM.DragAndDrop
{
	public class WordPhoneDragSourceFactory : IDragSourceFactory
	{
		#region IDragSourceFactory Members

		public IDragSource Create(IDictionary parameters)
		{
			return new WordPhoneDragSource();
		}
		public string Signature
		{
			get
			{
				return "Woozle";
			}
		}
		#endregion
	}
}
