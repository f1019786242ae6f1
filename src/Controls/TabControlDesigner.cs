/*
 * Design-time designer that removes six tab-layout properties, from Alignment to Multiline, from
 * the property grid after the base filtering has run.
 */
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Collections;

namespace SyriFen.Controls
{
	public class TabControlDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			properties.Remove("Alignment");
			properties.Remove("SizeMode");
			properties.Remove("Appearance");
			properties.Remove("DrawMode");
			properties.Remove("ItemSize");
			properties.Remove("Multiline");
		}
	}
}
