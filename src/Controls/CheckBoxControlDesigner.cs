/*
 * Design-time designer for CheckBoxControl. It removes BackColor, CheckAlign, Dock and TextAlign
 * from the properties the designer offers, because the control sets and paints these itself.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace SyriFen.Controls
{
	/// <summary>
	/// Disable various design-time properties of
	/// CheckBoxControl
	/// </summary>
	public class CheckBoxControlDesigner : ControlDesigner
	{
		protected override void PostFilterProperties( IDictionary properties )
		{
			properties.Remove( "BackColor" );
			properties.Remove( "CheckAlign" );
			properties.Remove( "Dock" );
			properties.Remove( "TextAlign" );
		}

	}
}
