using System.Windows.Forms;
using System.Collections;
using System.Windows.Forms.Design;

namespace SyriFen.Controls
{
	#region MenuFormDesigner
	/// <summary>
	/// MenuFormDesigner hides the inherited MenuItems property at design time.
	/// </summary>
	public class MenuFormDesigner : System.Windows.Forms.Design.ControlDesigner
	{
		#region PostFilterProperties
		/// <summary>
		/// Remove the inherited MenuItems property.
		/// </summary>
		/// <param name="properties"></param>
		protected override void PostFilterProperties(IDictionary properties)
		{
			// Remove the inherited MenuItems property.
			properties.Remove("MenuItems");
		}
		#endregion
	}
	#endregion
}
