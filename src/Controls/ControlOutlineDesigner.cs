/*
 * Removes BackgroundImage, ForeColor, Font and BorderStyle from the properties the designer
 * exposes for the control.
 */
namespace SyriFen.Controls
{
	using System.Collections;
	using System.Windows.Forms.Design;

	public class ControlOutlineDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			properties.Remove("BackgroundImage");
			properties.Remove("ForeColor");
			properties.Remove("Font");
			properties.Remove("BorderStyle");
		}
	}
}
