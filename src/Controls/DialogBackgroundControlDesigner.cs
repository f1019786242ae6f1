/*
 * Applies the same filtering as ControlOutlineDesigner plus BackColor, whose setter in
 * DialogBackgroundControl ignores every value.
 */
namespace SyriFen.Controls
{
	using System.Collections;
	using System.Windows.Forms.Design;

	public class DialogBackgroundControlDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			properties.Remove("BackgroundImage");
			properties.Remove("ForeColor");
			properties.Remove("Font");
			properties.Remove("BorderStyle");
			properties.Remove("BackColor");
		}
	}
}
