/*
 * Design-time designer that removes BackgroundImage, ForeColor, Font and BorderStyle from the
 * properties shown for the control.
 */
using System.Collections;
using System.Windows.Forms.Design;

namespace SyriFen.Controls
{
    public class ControlBackgroundDesigner : ControlDesigner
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
