using System.ComponentModel.Design;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace SyriFen.Controls
{
	public class DialPadButtonControlDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			// The button always sets its own size, so it's of no use to let
			// developers change it.
			properties.Remove("Size");

			// Derived Control.Properties we don't want visible.
			properties.Remove("Text");
			properties.Remove("BackColor");
			properties.Remove("BackgroundImage");
    	}
	}
}
