/*
 * Hides the panel's colour, background image, border style, font and foreground colour from the
 * designer property grid.
 */
using System.Collections;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SyriFen.Controls
{
	public class DialogInnerPanelDesigner : ParentControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			properties.Remove("BackColor");
			properties.Remove("BackgroundImage");
			properties.Remove("BorderStyle");
			properties.Remove("Font");
			properties.Remove("ForeColor");
		}
	}
}
