/*
 * A settings-list row control that shows an icon, a bold label and a combo box, and reports user
 * choices through the Selected and LastItemSelected events. The list calls Update with row data.
 * Update copies the label, images and items into the child controls, sizes the label and combo,
 * picks the selected entry, and then applies enabled state and cursors from the offline service
 * and the row flags. In on/off mode, a committed combo index or a click on the icon, label or
 * panel raises Selected with a bool; otherwise Selected carries the chosen item. Colours follow
 * the static AppColors.Changed event, which is subscribed in the constructor and removed in
 * Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Runtime.Remoting.Messaging;

using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Library;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.Application;


namespace SyriFen.YA3.SettingsShutter
{
	/// <summary>
	/// Summary description for SettingsListItem.
	/// </summary>
	public class SettingsListItem : System.Windows.Forms.UserControl, IRowControl
	{
		public delegate void SelectedHandler(object sender, Object arg);
		public delegate void LastItemSelectedHandler(object sender, System.EventArgs args);
		public event SelectedHandler Selected; 
		public event LastItemSelectedHandler LastItemSelected;
		
		public delegate void DropDownAction(bool droppedDown);
		/// <summary>
		/// Set by the owner; the drop-down handlers call it directly, with true when the list opens
		/// and false when it hides.
		/// </summary>
		public DropDownAction OnComboBoxDropDownChanged;
		private readonly OfflineService offlineservice;
		/// <summary>
		/// Pixel gap around the icon; the layout math subtracts it twice, once for each side.
		/// </summary>
		private readonly int iconBuffer = 3;
	
		/// <summary>
			/// Clean up any resources being used.
			/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Set first so that size, selection, click and colour handlers that run during or
			// after teardown return early.
			disposed = true;
			if( disposing )
			{
				// Removes this control from the static colour-change event, so the event no longer
				// holds a reference to it.
				SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(StockPaintObjectsChanged);
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.iconControl = new SyriFen.Controls.IconControl();
			this.label = new SyriFen.Controls.EllipsisLabel();
			this.comboBoxControl = new SyriFen.Controls.ComboBoxControl();
			this.panel1 = new System.Windows.Forms.Panel();
			this.mirroredPanel = new SyriFen.Controls.MirrorablePanel();
			this.panel1.SuspendLayout();
			this.mirroredPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// iconControl
			// 
			this.iconControl.Dock = System.Windows.Forms.DockStyle.Top;
			this.iconControl.Location = new System.Drawing.Point(0, 0);
			this.iconControl.Name = "iconControl";
			this.iconControl.OffImage = null;
			this.iconControl.On = false;
			this.iconControl.OnImage = null;
			this.iconControl.Size = new System.Drawing.Size(16, 16);
			this.iconControl.TabIndex = 1;
			this.iconControl.DoubleClick += new System.EventHandler(this.OnDoubleClick);
			this.iconControl.Click += new System.EventHandler(this.OnClick);
			// 
			// label
			// 
			this.label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label.Location = new System.Drawing.Point(22, 1);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(132, 18);
			this.label.TabIndex = 2;
			this.label.Text = "";
			this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label.WordWrap = false;
			this.label.Click += new System.EventHandler(this.OnClick);
			// 
			// comboBoxControl
			// 
			this.comboBoxControl.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
			this.comboBoxControl.Cursor = System.Windows.Forms.Cursors.Hand;
			this.comboBoxControl.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
			this.comboBoxControl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxControl.DropDownWidth = 100;
			this.comboBoxControl.FixedWidth = false;
			this.comboBoxControl.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			this.comboBoxControl.Location = new System.Drawing.Point(160, 0);
			this.comboBoxControl.MaxTextLength = 32767;
			this.comboBoxControl.Name = "comboBoxControl";
			this.comboBoxControl.SelectionStart = 0;
			this.comboBoxControl.Size = new System.Drawing.Size(100, 19);
			this.comboBoxControl.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.comboBoxControl.TabIndex = 2;
			this.comboBoxControl.Tag = "";
			this.comboBoxControl.TextAlignment = System.Drawing.StringAlignment.Far;
			this.comboBoxControl.LastItemSelected += new SyriFen.Controls.ComboBoxControl.LastItemSelectedHandler(this.OnLastItemSelected);
			this.comboBoxControl.SelectionChangeCommitted += new System.EventHandler(this.OnSelectionChangeCommitted);
			this.comboBoxControl.DropDown += new System.EventHandler(this.OnComboBoxDroppedDown);
			this.comboBoxControl.DropDownHiding += new System.EventHandler(this.OnComboBoxDropDownHidden);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.iconControl);
			this.panel1.Cursor = System.Windows.Forms.Cursors.Hand;
			this.panel1.Location = new System.Drawing.Point(1, 1);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(16, 16);
			this.panel1.TabIndex = 3;
			this.panel1.Click += new System.EventHandler(this.OnClick);
			// 
			// mirroredPanel
			// 
			this.mirroredPanel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.mirroredPanel.Controls.Add(this.panel1);
			this.mirroredPanel.Controls.Add(this.comboBoxControl);
			this.mirroredPanel.Controls.Add(this.label);
			this.mirroredPanel.Location = new System.Drawing.Point(0, 0);
			this.mirroredPanel.Name = "mirroredPanel";
			this.mirroredPanel.Size = new System.Drawing.Size(260, 19);
			this.mirroredPanel.TabIndex = 4;
			// 
			// SettingsListItem
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
			this.Controls.Add(this.mirroredPanel);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.Name = "SettingsListItem";
			this.Size = new System.Drawing.Size(260, 19);
			this.panel1.ResumeLayout(false);
			this.mirroredPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	
		/// <summary>
		/// Constructor
		/// </summary>
		public SettingsListItem()
		{
			InitializeComponent();

			SuspendLayout();
			
			iconControl.Location = new Point(iconBuffer,iconBuffer);
			// The label first gets the width left after the icon, its two gaps and the combo; with
			// the designer sizes that is 260 - 6 - 16 - 100 = 138.
			label.Width  = this.Width - (iconBuffer * 2) - iconControl.Width;
			label.Width -=  comboBoxControl.Width;
			this.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
			comboBoxControl.BackColor =   SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
			iconControl.Color = SyriFen.Controls.Library.AppColors.FlatControl;

			ResumeLayout(false);

			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);

			// Looked up once; SetEnabledState, SetCursors and OnClick query it again on each call.
			this.offlineservice = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);

			SyriFen.Controls.Library.AppColors.Changed += new MethodInvoker(StockPaintObjectsChanged);
		}
		
		private void SetEnabledState()
		{
			SettingsListData settingsData = rowData as SettingsListData;
			// Being offline or a disabled row turns off the tab stop and both inputs; the icon
			// shows as on only when the row's IconOn also holds.
			bool offline = this.offlineservice.GetOffline();
			this.TabStop = (!offline && settingsData.Enabled);
			this.iconControl.On = !offline && iconOn && settingsData.Enabled;
			iconControl.Enabled = !offline && settingsData.Enabled;
			comboBoxControl.Enabled = !offline && settingsData.Enabled;
		}
		
		private void SetCursors()
		{
			// The hand cursor marks a clickable row; the default cursor is used when offline, or
			// when the row is disabled and AllowClickOnDisabled is not set.
			if (offlineservice.GetOffline())
			{
				this.Cursor = Cursors.Default;
				this.label.Cursor = Cursors.Default;
				this.panel1.Cursor = Cursors.Default;
				this.iconControl.Cursor = Cursors.Default;
				this.comboBoxControl.Cursor = Cursors.Default;
			}
			else
			{
		 	 	SettingsListData settingsData = rowData as SettingsListData;
		 	 	if(settingsData != null && !settingsData.Enabled && !settingsData.AllowClickOnDisabled)
		 	 	{
					this.Cursor = Cursors.Default;
					this.label.Cursor = Cursors.Default;
					this.panel1.Cursor = Cursors.Default;
					this.iconControl.Cursor = Cursors.Default;
					this.comboBoxControl.Cursor = Cursors.Default;
		 	 	}
		 	 	else
		 	 	{
					// Cursors are left unchanged while a mouse button is held down.
					if (!Win32Utility.MouseButtonIsDown())
					{
						this.Cursor = Cursors.Hand;
						this.label.Cursor = Cursors.Hand;
						this.panel1.Cursor = Cursors.Hand;
						this.iconControl.Cursor = Cursors.Hand;
						this.comboBoxControl.Cursor = Cursors.Hand;
					}
		 	 	}
			}			
		}
		
		/// <summary>
		/// Resizes the label to fit the control and every extra pixel goes to the combo box.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnSizeChanged(System.EventArgs e)
		{
			if(disposed)
			{
				return;
			}
			base.OnSizeChanged (e);			
			// Layout is skipped while the parent form is minimized; a control that has no form is
			// still laid out.
			if (this.FindForm() == null || this.FindForm().WindowState != FormWindowState.Minimized)
			{
				using (Graphics g = this.CreateGraphics())
				{
					// Combo width is the selected text's width plus 24, capped at 100: text
					// measuring 40 gives 64, and text measuring 90 gives 100.
					int width = 100;
					if(this.comboBoxControl.SelectedItem != null)
					{
						SizeF comboWidth = g.MeasureString(this.comboBoxControl.SelectedItem.ToString(), AppFonts.TextFont);
						int sizeBuffer = 24;
						width = (int)Math.Min(comboWidth.Width + sizeBuffer, (float)width);
					}
					
					SizeF lblWidth = g.MeasureString(this.label.Text, AppFonts.BoldTextFont);
					// The label gets its measured width plus 1, capped by what remains after the
					// icon, the gaps and the combo; in a 260-wide row with a 64-wide combo the cap
					// is 260 - 6 - 16 - 64 = 174.
					this.label.Width = (int)Math.Min(lblWidth.Width + 1, (float)(this.Width - (iconBuffer * 2) - this.iconControl.Width - width));
					
					// The combo then takes all remaining width, so it grows beyond the width
					// computed above when the label is short.
					this.comboBoxControl.Width = this.Width - (iconBuffer * 2) - iconControl.Width - label.Width;
					
					this.comboBoxControl.Location =  new Point(iconControl.Width + (2 * iconBuffer) + label.Width,0);
				}
			}			
		}

		private void OnComboBoxDropDownHidden(object sender, EventArgs e)
		{
			this.OnComboBoxDropDownChanged(false);
		}

		private void OnComboBoxDroppedDown(object sender, EventArgs e)
		{
			this.OnComboBoxDropDownChanged(true);
		}

		private void OnSelectionChangeCommitted(object sender, EventArgs e)
		{
			if(disposed)
			{
				return;
			}
			int selectedIndex = ((ComboBoxControl)sender).SelectedIndex;
			// In on/off mode the index becomes a bool, with index 0 meaning on and any other index
			// off; otherwise the selected item object is passed on.
			if(this.onOffComboBox)
			{
				bool selected = selectedIndex == 0 ? true : false;
				this.OnSelected(this,selected);
			}
			else
			{
				this.OnSelected(this,this.comboBoxControl.SelectedItem);
			}
			
		}

		protected virtual void OnSelected(object sender,object arg)
		{
			if(disposed)
			{
				return;
			}
			if (Selected != null)
				Selected(sender,arg);
		}

		private void OnClick(object sender, System.EventArgs e)
		{
			if(disposed)
			{
				return;
			}
			SettingsListData rd = this.rowData.Data as SettingsListData;
			// A disabled row ignores clicks unless AllowClickOnDisabled is set.
			if ((rd != null)&&(!rd.Enabled)&&(!rd.AllowClickOnDisabled))
			{
				return;
			}
			// A click on an editable row acts like picking the combo's last entry and raises
			// LastItemSelected.
			if (this.editable)
			{
				this.OnLastItemSelected(this,EventArgs.Empty);
			}
			//only the on/off combos respond to clic, the others are all drop down
			else if(this.onOffComboBox)
			{
				bool offline = this.offlineservice.GetOffline();
				if(offline)
				{
					return;
				}
				if(rd != null)
				{
					// Raises Selected with the inverse of the row's IconOn; no state of this
					// control changes here, so the display changes only through a later Update.
					this.OnSelected(this,!rd.IconOn);
				}
			}
		}
		
		private void OnDoubleClick(object sender, System.EventArgs e)
		{
				
		}
		
		/// <summary>
		/// Reapplies the current flat-control colour to the row, the combo and the icon after a
		/// palette change, then repaints; errors are logged and rethrown.
		/// </summary>
		[OneWay]
		private void StockPaintObjectsChanged()
		{
			try
			{
				if(disposed)
				{
					return;
				}
				this.BackColor =  SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
				comboBoxControl.BackColor =  SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
				iconControl.Color = SyriFen.Controls.Library.AppColors.FlatControl;
	
				this.Refresh();			
			}
			catch(Exception ex)
			{
				Log.LogError("SettingsListItem","StockPaintObjectsChanged",ex);
				throw;
			}			
		}
		
		private void OnLastItemSelected(object sender,System.EventArgs args)
		{
			this.LastItemSelected(this,EventArgs.Empty);
		}

		protected override void OnResize(EventArgs e)
		{
			if(this.rowData != null)
			{
				int width = 0;
				SettingsListData rd = this.rowData.Data as SettingsListData;
				using (Graphics g = this.CreateGraphics())
				{
					if(rd != null)
					{
						// Finds the widest item text so the drop-down list can show every entry in
						// full.
						foreach (object o in rd.Items)
						{
							SizeF size = g.MeasureString(o.ToString(), AppFonts.TextFont);
							if ((int)size.Width > width)
							{
								width = (int)size.Width;
							}
						}
					}
					if ((this.comboBoxControl.LastItem != null) && (this.comboBoxControl.LastItem.Length > 0))
					{
						SizeF size = g.MeasureString(this.comboBoxControl.LastItem, AppFonts.TextFont);
						if ((int)size.Width > width)
						{
							width = (int)size.Width;
						}
					}
				}
				// Drop-down width is the widest text plus 12, capped at the row width and raised
				// to at least 50: a widest text of 30 gives 42, which becomes 50.
				width += 12;
				width = Math.Min(this.Width,width);
				this.comboBoxControl.DropDownWidth = Math.Max(50, width);
			}
		
			base.OnResize (e);
		}

		public void Update(IRowData row)
		{
			if (row != null)
			{
				// Any open drop-down is closed before its items are replaced.
				if(this.comboBoxControl.DroppedDown)
				{
					this.comboBoxControl.DroppedDown = false;
				}
				BasicRowData rd = row as BasicRowData;
				this.rowData = rd;
				if (rd != null)
				{
					// Requires Data to hold a SettingsListData.
					SettingsListData data = rd.Data as SettingsListData;
					this.editable = data.Editable;
					this.label.Visible = true;
					this.label.Text = data.Label;
					this.iconOn = data.IconOn;

					this.panel1.Visible = true;
					// The icon is shown only when both the on and off images are supplied; a
					// missing overlay leaves any earlier overlay in place.
					if (data.OffImage != null && data.OnImage != null)
					{
						this.iconControl.OffImage = data.OffImage;
						this.iconControl.OnImage = data.OnImage;
						this.iconControl.Visible = true;
					}
					else
					{
						this.iconControl.Visible = false;
					}
					if (data.Overlay != null)
					{		
						this.iconControl.OverlayImage = data.Overlay;
					}
					// Lays the row out again for the new label text before the combo items are
					// replaced.
					this.OnSizeChanged(EventArgs.Empty);				
					this.comboBoxControl.Visible = true;

					this.onOffComboBox = data.OnOffComboBox;
					// Items are rebuilt on every update, and the drop-down width is measured as in
					// OnResize.
					this.comboBoxControl.Items.Clear();
					if (data.Items != null) 
					{ 
						this.comboBoxControl.Items.AddRange(data.Items.ToArray());
						int width = 0;
						using (Graphics g = this.CreateGraphics())
						{
							foreach (object o in data.Items)
							{
								SizeF size = g.MeasureString(o.ToString(), AppFonts.TextFont);
								if ((int)size.Width > width)
								{
									width = (int)size.Width;
								}
							}
							if ((this.comboBoxControl.LastItem != null) && (this.comboBoxControl.LastItem.Length > 0))
							{
								SizeF size = g.MeasureString(this.comboBoxControl.LastItem, AppFonts.TextFont);
								if ((int)size.Width > width)
								{
									width = (int)size.Width;
								}
							}
						}
						width += 12;
						width = Math.Min(this.Width,width);
						this.comboBoxControl.DropDownWidth = Math.Max(50, width);
					}
					this.comboBoxControl.SelectedItem = data.ActiveItem;
					// LastItem is stored after the selection so that the OnResize measurements
					// include it.
					this.comboBoxControl.LastItem = data.LastItem;
				}
				if(this.onOffComboBox)
				{
					// In on/off mode the selection follows IconOn, index 0 when on and 1 when off,
					// and overrides the ActiveItem chosen above.
					this.comboBoxControl.SelectedIndex = this.iconOn ? 0 : 1;
				}
				else
				{
					try
					{
						SettingsListData settingsData = this.rowData as SettingsListData;
						if(settingsData != null)
						{
							this.comboBoxControl.SelectedItem = settingsData.ActiveItem;
						}
					}
					catch
					{
					}
				}
				// Runs after rowData is stored, because both methods read it.
				SetEnabledState();
				SetCursors();
			}
			else
			{
				if(this.comboBoxControl.DroppedDown)
				{
					this.comboBoxControl.DroppedDown = false;
				}
				this.iconControl.Visible = false;
				this.panel1.Visible = false;
				this.label.Visible = false;
				this.comboBoxControl.Items.Clear();
				this.comboBoxControl.Visible = false;
				this.Cursor = Cursors.Default;
				// With rowData cleared, Data returns null and OnResize skips drop-down sizing.
				this.rowData = null;
				this.TabStop = false;
			}
		}

		public IRowData Data
		{
			get
			{
				return this.rowData;
			}
		}

		public Control Control
		{
			get
			{
				return this;
			}
		}
		

		
		/// <summary>
		/// Setting the index also runs the commit handler, so Selected fires as if the user had
		/// picked that entry.
		/// </summary>
		public int TCSelectedIndex
		{
			get
			{
				return this.comboBoxControl.SelectedIndex;
			}
			set
			{
				this.comboBoxControl.SelectedIndex = value;
				OnSelectionChangeCommitted(this.comboBoxControl,EventArgs.Empty);		
			}
		}

		private MirrorablePanel mirroredPanel;
		private IconControl iconControl;
		private EllipsisLabel label;
		private ComboBoxControl comboBoxControl;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// iconOn, editable and onOffComboBox are copied from the row data in Update.
		/// </summary>
		private bool iconOn;
		private bool editable;
		private bool onOffComboBox = true;
		private BasicRowData rowData;
		/// <summary>
		/// Set in Dispose; the handlers check it so that late events are ignored.
		/// </summary>
		private bool disposed = false;
	}
}
