/*
 * Designer for RadioButtonControl that removes Anchor, BackColor, CheckAlign, Dock and TextAlign
 * from the properties the designer exposes.
 */
using System.Collections;
using System.Windows.Forms.Design;

using SyriFen.Controls;

namespace SyriFen.Controls {
    public class RadioButtonControlDesigner: ControlDesigner {
        protected override void PostFilterProperties ( IDictionary properties ) {
            properties.Remove( "Anchor" );
            properties.Remove( "BackColor" );
            properties.Remove( "CheckAlign" );
            properties.Remove( "Dock" );
            properties.Remove( "TextAlign" );
        }
    }
}
