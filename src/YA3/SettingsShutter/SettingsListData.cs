/*
 * Carries one settings row's state for SettingsListItem: its label, its choices and active item,
 * its icon images, and flags for enabled, editable, on/off and click-while-disabled behaviour.
 */
using System.Drawing;
using System.Collections;

using SyriFen;
using SyriFen.Controls.ListViewControl;
using System.Windows.Forms;

namespace SyriFen.YA3.SettingsShutter
{
	/// <summary>
	/// Summary description for SettingsListData.
	/// </summary>
    public class SettingsListData : BasicRowData
	{
		public string LastItem = "";
		/// <summary>
		/// When true, the row's combo is an on/off pair in which index 0 means on.
		/// </summary>
		public bool OnOffComboBox = true;
		public bool Enabled = true;
		private string label = string.Empty;
		public override string Label
		{
			get
			{
				return this.label;
			}
			set
			{
				this.label = value;
			}
		}
		public ArrayList Items;
		public object ActiveItem;
		public bool IconOn;
		public Image OffImage;
		public Image OnImage;
		public Image Overlay;
		public bool Editable;
		public SettingsRowTypes RowType;
		public bool AllowClickOnDisabled;
	}
}
