/*
 * Design-time designer that removes BackColor and BackgroundImage from the property grid; the
 * properties themselves still exist at run time.
 */
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Collections;

namespace SyriFen.Controls
{
	/// <summary>
	/// Summary description for TextBoxControlDesigner.
	/// </summary>
	public class TextBoxControlDesigner : ControlDesigner
	{
		protected override void PostFilterProperties(IDictionary properties)
		{
			properties.Remove("BackColor");
			properties.Remove("BackgroundImage");
		}
	}
}
