/*
 * An EllipsisLabel whose text wraps onto further lines by default.
 */
namespace SyriFen.Controls
{
	public class FlatLabel : EllipsisLabel
	{
		public FlatLabel() : base()
		{
			base.WordWrap = true;
		}
	}
}
