/*
 * Hosts a set of property sheets in one borderless window, listing their names on the left and
 * showing the selected sheet's content in a panel. Saving, dirty tracking and close approval go
 * through the controller. The window uses its dialog holder to keep at most one message box in
 * front. Closing is always turned into hiding: dirty sheets are reset and the position is stored
 * under a key that the constructor reads back next time. The list order and propSheets order must
 * match, because a selected list index is used directly as an index into propSheets.
 */
using System;
using SyriFen.Library;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;


namespace SyriFen.YA3.ConfigurationWindow
{
	public class ConfigurationWindow : System.Windows.Forms.Form
	{
		/// <summary>
		/// Sheets in display order; InitializePropertySheets adds their names to the list in this
		/// same order, so a list index doubles as an index here.
		/// </summary>
		readonly IList propSheets;

		public enum WarningDialogResult
		{
			/// <summary>
			/// Values equal the numeric DialogResult values Yes, Cancel and No, which
			/// CloseWithWarning assigns to its Apply, Review and Discard buttons.
			/// </summary>
			Apply = 6,
			Review = 2,
			Discard = 7
		}
		readonly ConfigurationWindowController controller;

		Panel propertySheetPanel;
		/// <summary>
		/// Sheet whose content is currently in propertySheetPanel; null until the list first
		/// selects a sheet with content.
		/// </summary>
		IPropertySheet currentSheet;

		DialogHolder dialogHolder;

		/// <summary>
		/// Set at the start of Dispose so that OnDeactivate and OnHelpRequested, which can still
		/// run during teardown, leave the disposed controls alone.
		/// </summary>
		bool disposed = false;

		public ConfigurationWindow( ConfigurationWindowController controller, IList propertySheets )
		{
			propSheets = propertySheets;
			this.controller = controller;

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.Icon = App.AppIcon;

			// location
			StoreService store = (StoreService)App.ServiceRegistry.Lookup( "SyriFen.Framework.StoreService" );
			if( store != null )
			{
				// Same key OnClosing writes to, so the window reopens where it was last hidden;
				// with no stored value it goes to the top-left of the primary working area.
				object obj = store[this.GetType().FullName + ":WindowLocation"];
				if( obj != null )
				{
					this.Location = (Point)obj;
					Gfx.ForceLocationOnScreen( this, 50, new Point( 0, 0 ) );
				}
				else
				{
					Rectangle r = Screen.PrimaryScreen.WorkingArea;
					this.Location = new Point( r.Left, r.Top );
				}
			}

			InitializePropertySheets();

			dialogHolder = new DialogHolder( this );

			// The holder must exist before this loop so every sheet that shows dialogs shares the
			// window's single holder.
			foreach( IPropertySheet propSheet in propSheets )
			{
				if (propSheet is IDialogHolderClient)
				{
					((IDialogHolderClient)propSheet).SetDialogHolder( dialogHolder );
				}
			}

			configurationWindowList1.MouseDown +=new MouseEventHandler(OnConfigurationWindowListMouseDown);
			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);

			Text = LocalizationHelper.ReplaceProductName(Text);
		}

	[System.Runtime.Remoting.Messaging.OneWay]
		void OnStockPaintObjectsChanged()
		{
			this.propertySheetPanel.BackColor = (AppColors.FlatArea.Basis.Color);
		}


		protected override void Dispose( bool disposing )
		{
			// Set before anything is released so that handlers fired by the teardown see it.
			this.disposed = true;

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				if( this.configurationWindowList1 != null )
				{
					this.configurationWindowList1.MouseDown -= new MouseEventHandler(this.OnConfigurationWindowListMouseDown);
					this.configurationWindowList1.Dispose();
					this.configurationWindowList1 = null;
				}
				// AppColors.Changed is static, so without this the handler would keep the form
				// reachable and later write to a disposed panel.
				SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
			
				if( this.gradientPanel1 != null )
				{
					this.gradientPanel1.Dispose();
					this.gradientPanel1 = null;
				}
				if( this.sideBarControl1 != null )
				{
					this.sideBarControl1.Dispose();
					this.sideBarControl1 = null;
				}
				if( this.dialogBackgroundControl1 != null )
				{
					this.dialogBackgroundControl1.Dispose();
					this.dialogBackgroundControl1 = null;
				}

				if( this.controlBackground1 != null )
				{
					this.controlBackground1.Dispose();
					this.controlBackground1 = null;
				}

				if( this.okButton != null )
				{
					this.okButton.Dispose();
					this.okButton = null;
				}
				if( this.applyButton != null )
				{
					this.applyButton.Dispose();
					this.applyButton = null;
				}
				if( this.cancelButton != null )
				{
					this.cancelButton.Dispose();
					this.cancelButton = null;
				}
				if( this.titlebarControl1 != null )
				{
					this.titlebarControl1.Dispose();
					this.titlebarControl1 = null;
				}
				if( this.propertySheetPanel != null )
				{
					this.propertySheetPanel.Dispose();
					this.propertySheetPanel = null;
				}
				
				if (this.label1 != null)
				{
					this.label1.Dispose();
					this.label1 = null;
				}
				if (this.panelTitleLabel != null)
				{
					this.panelTitleLabel.Dispose();
					this.panelTitleLabel = null;
				}
			}
			base.Dispose( disposing );
		}


		private readonly System.ComponentModel.Container components;
		private GradientPanel gradientPanel1;
		private SideBarControl sideBarControl1;
		private DialogBackgroundControl dialogBackgroundControl1;
		private ConfigurationWindowList configurationWindowList1;
		private Label label1;
		private Label panelTitleLabel;
		private ControlBackground controlBackground1;
		private ButtonControl okButton;
		private ButtonControl applyButton;
		private ButtonControl cancelButton;
		private TitlebarControl titlebarControl1;

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationWindow));
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.applyButton = new SyriFen.Controls.ButtonControl();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.propertySheetPanel = new System.Windows.Forms.Panel();
			this.panelTitleLabel = new SyriFen.Controls.FlatLabel();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.configurationWindowList1 = new ConfigurationWindowList();
			this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
			this.gradientPanel1.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Controls.Add(this.titlebarControl1);
			this.gradientPanel1.Controls.Add(this.controlBackground1);
			this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
			resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.PanelBorderStyle.Bottom = true;
			this.gradientPanel1.PanelBorderStyle.Dark = false;
			this.gradientPanel1.PanelBorderStyle.Left = true;
			this.gradientPanel1.PanelBorderStyle.Right = true;
			this.gradientPanel1.PanelBorderStyle.Top = true;
			// 
			// titlebarControl1
			// 
			this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
			this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
			this.titlebarControl1.Name = "titlebarControl1";
			// 
			// controlBackground1
			// 
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.Add(this.cancelButton);
			this.controlBackground1.Controls.Add(this.applyButton);
			this.controlBackground1.Controls.Add(this.okButton);
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.Name = "controlBackground1";
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.Color.Transparent;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Image = null;
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
			// 
			// applyButton
			// 
			this.applyButton.BackColor = System.Drawing.Color.Transparent;
			this.applyButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.applyButton, "applyButton");
			this.applyButton.Image = null;
			this.applyButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.applyButton.Name = "applyButton";
			this.applyButton.Click += new System.EventHandler(this.OnApplyButtonClick);
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Image = null;
			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.OnOkButtonClick);
			// 
			// dialogBackgroundControl1
			// 
			this.dialogBackgroundControl1.Controls.Add(this.propertySheetPanel);
			this.dialogBackgroundControl1.Controls.Add(this.panelTitleLabel);
			this.dialogBackgroundControl1.Controls.Add(this.label1);
			this.dialogBackgroundControl1.Controls.Add(this.configurationWindowList1);
			this.dialogBackgroundControl1.Dark = false;
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// propertySheetPanel
			// 
			resources.ApplyResources(this.propertySheetPanel, "propertySheetPanel");
			this.propertySheetPanel.Name = "propertySheetPanel";
			// 
			// panelTitleLabel
			// 
			resources.ApplyResources(this.panelTitleLabel, "panelTitleLabel");
			this.panelTitleLabel.Name = "panelTitleLabel";
			this.panelTitleLabel.UseMnemonic = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// configurationWindowList1
			// 
			this.configurationWindowList1.Items = ((System.Collections.ArrayList)(resources.GetObject("configurationWindowList1.Items")));
			resources.ApplyResources(this.configurationWindowList1, "configurationWindowList1");
			this.configurationWindowList1.Name = "configurationWindowList1";
			this.configurationWindowList1.SelectedIndex = -1;
			this.configurationWindowList1.SelectedIndexChanged += new System.EventHandler(this.OnListSelectedIndexChanged);
			// 
			// sideBarControl1
			// 
			this.sideBarControl1.CloseButton_ToolTip = "";
			this.sideBarControl1.CollapseButton_ToolTip = "";
			this.sideBarControl1.Collapsed = false;
			this.sideBarControl1.Dimmed = false;
			resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
			this.sideBarControl1.ExpandButton_ToolTip = "";
			this.sideBarControl1.HasCloseButton = true;
			this.sideBarControl1.HasCollapseExpandButton = false;
			this.sideBarControl1.HasMinimizeButton = true;
			this.sideBarControl1.MinimizeButton_ToolTip = "";
			this.sideBarControl1.Name = "sideBarControl1";
			this.sideBarControl1.Resizable = false;
			this.sideBarControl1.UserMovable = true;
			this.sideBarControl1.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnMinimizeButtonClick);
			this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClick);
			// 
			// ConfigurationWindow
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.sideBarControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "ConfigurationWindow";
			this.gradientPanel1.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		void ShowHelp( string helpString )
		{
			ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup( typeof(ActionListService).FullName );
			if( actionListService != null )
			{
				actionListService.ExecuteAction( "ShowHelp", this, new object[] {helpString} );
			}
		}

		/// <summary>
		/// Yes (Apply) closes only if the save succeeds; No (Discard) closes, and OnClosing then
		/// resets the dirty sheets; Cancel (Review) only drops the box and leaves the window open.
		/// </summary>
		void WarningDialogCallback( DialogResult result, MessageBoxForm mb, object args )
		{
			mb.Close();

			if( result == DialogResult.Yes )
			{
				if( this.controller.Save() )
				{
					this.Close();
				}
			}
			else if( result == DialogResult.No )
			{
				this.Close();
			}
		}


		#region methods

		public void InitializePropertySheets()
		{
			foreach( IPropertySheet propSheet in this.propSheets )
			{
				// A sheet name with && becomes &; panelTitleLabel has UseMnemonic off, so the
				// single ampersand is shown literally rather than as an access key.
				this.configurationWindowList1.Items.Add( propSheet.Name.Replace( "&&", "&" ) );
			}
		}


		#endregion


		/// <summary>
		/// Write-only; the controller and OnClosing use it to toggle Apply.
		/// </summary>
		public bool ApplyButtonEnabledState
		{
			set
			{
				this.applyButton.Enabled = value;
			}
		}


		#region button event handlers
		void OnOkButtonClick(object sender, System.EventArgs e)
		{
			// The window stays open when Save reports failure, so the user can correct the input.
			if( this.controller.Save() )
			{
				this.Close();
			}
		}


		void OnApplyButtonClick(object sender, System.EventArgs e)
		{
			// Apply saves but keeps the window open whatever Save returns.
			this.controller.Save();
		}

		void CloseWithWarning()
		{
			// A clean window closes at once; Close runs through OnClosing, which hides it.
			if( !this.controller.Dirty )
			{
				this.Close();
				return;
			}

			// A box still up (the warning of an earlier Cancel, or a page's) is brought back, as the
			// holder keeps one box and OnClosing closes only that one.
			if( dialogHolder.ShowingDialog )
			{
				dialogHolder.Activate();
				return;
			}

			ResourceManager resourceManager = ResourceHelper.GetResourceManager();

			string title = LocalizationHelper.LoadString( "configurationchangeswarning", resourceManager );
			string icon = LocalizationHelper.LoadString( "warninguppercase", resourceManager );
			string message = LocalizationHelper.LoadString( "configurationchangesmessage", resourceManager );
			MessageBoxForm.MessageBoxFormCallback callback = new MessageBoxForm.MessageBoxFormCallback( this.WarningDialogCallback );

			// The last three arguments are a count of 3, the callback and null args; the callback
			// receives the box, so it can close it itself.
			MessageBoxForm messageBox = new MessageBoxForm( title, icon, message, null, null, 3, callback, null );

			messageBox.SetLeftButton( LocalizationHelper.LoadString( "apply", resourceManager ), DialogResult.Yes );
			messageBox.SetMiddleButton( LocalizationHelper.LoadString( "review", resourceManager ), DialogResult.Cancel );
			messageBox.SetRightButton( LocalizationHelper.LoadString( "discard", resourceManager ), DialogResult.No );
			// Escape or the close box in the message box therefore means Review and leaves the
			// changes pending.
			messageBox.CancelButton = messageBox.MiddleButton;

			if (dialogHolder != null)
			{
				dialogHolder.Dialog = messageBox;
			}

			messageBox.Activate();
			messageBox.Show();
		}

		void OnCancelButtonClick(object sender, System.EventArgs e)
		{
			CloseWithWarning();
		}

		#endregion

		#region event handlers

		void OnListSelectedIndexChanged(  object sender, System.EventArgs args )
		{
			ConfigurationWindowList list = this.configurationWindowList1;

			
			// Relies on the list and propSheets sharing order. A sheet without content keeps the
			// old content shown but still changes the title below.
			IPropertySheet newSheet = this.propSheets[list.SelectedIndex] as IPropertySheet;

			if (newSheet != null)
			{
				Control content = newSheet.Content;
				if( content != null )
				{
					this.propertySheetPanel.SuspendLayout();

					if (currentSheet != null)
					{
						// so the designer thinks it is not hosed
						this.propertySheetPanel.Controls.Remove(this.currentSheet.Content);
						
						Control ctl = currentSheet as Control;
						if (ctl != null)
						{
							// Puts the previous content back under its own sheet control so it
							// still has a parent after leaving the panel.
							ctl.Controls.Add(currentSheet.Content);
						}
					}

					this.propertySheetPanel.Controls.Add(content);
					currentSheet = newSheet;
					this.propertySheetPanel.ResumeLayout();
					// Rerun so that, if a dialog is showing, focus goes back to it and list
					// selection is locked again.
					this.OnActivated(EventArgs.Empty);
				}
			}

			panelTitleLabel.Text = (string)list.Items[list.SelectedIndex];			
		}

		#endregion


		#region overrides

		#region events

		protected override void OnClosing( System.ComponentModel.CancelEventArgs e )
		{
			// If the controller isn't raring to go and close
			if( !controller.QueryCloseAll() )
			{
				// cancel the event and return
				e.Cancel = true;
				return;
			}

			// If any modal dialogs are visible, close them
			if( dialogHolder != null && dialogHolder.Dialog != null ) {
				dialogHolder.Dialog.Close();
			}

			// A minimized window's Location is not its on-screen position, so storing it then
			// would misplace the window next time.
			if( this.WindowState != FormWindowState.Minimized )
			{
				// save location
				SyriFen.Framework.StoreService store = (SyriFen.Framework.StoreService)SyriFen.Framework.App.ServiceRegistry.Lookup( "SyriFen.Framework.StoreService" );
				if( store != null )
				{
					store[this.GetType().FullName + ":WindowLocation"] = this.Location;
				}
			}

			// cancel the close, reset dirty sheets and hide the window instead
			e.Cancel = true;
			foreach( IPropertySheet prop in this.propSheets )
			{
				if( prop.Dirty )
				{
					prop.Reset();
				}
			}

			this.ApplyButtonEnabledState = false;

			// stowaway
			this.Hide();
		}


		void OnCloseButtonClick()
		{
			CloseWithWarning();
		}
		
		
		void OnMinimizeButtonClick()
		{
			this.WindowState = FormWindowState.Minimized;
		}


		protected override void OnActivated( System.EventArgs e )
		{
			// While a dialog is up, activation is handed to the dialog and the list is locked;
			// base is skipped, so Activated subscribers are not raised then.
			if( dialogHolder != null && dialogHolder.ShowingDialog )
			{
				dialogHolder.Activate();
				OnConfigurationWindowListMouseDown( null, null );
				return;
			}

			if (sideBarControl1 != null)
				sideBarControl1.Dimmed = false;

			base.OnActivated( e );
		}

		protected override void OnDeactivate( System.EventArgs e )
		{
			if( !disposed )
			{
				sideBarControl1.Dimmed = true;
			}
			
			base.OnDeactivate( e );
		}
		
		protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent)
		{
			if( this.disposed )
			{
				return;
			}

			if( currentSheet != null )
			{
				ResourceManager resourceManager = ResourceHelper.GetResourceManager();
				
				// Sheets are matched by their localized names, so the match holds in any UI
				// language; a sheet that matches none requests help with an empty string.
				if( currentSheet.Name == LocalizationHelper.LoadString( "appearance", resourceManager ) )
				{
					ShowHelp( "Overall.html" );
				}
				else if (currentSheet.Name == LocalizationHelper.LoadString( "callforwardprofiles", resourceManager ))
				{
					ShowHelp("CForwProfile.html");
				}
				else if (currentSheet.Name == LocalizationHelper.LoadString( "handlecallsusing", resourceManager ))
				{
					ShowHelp("Desk-Soft.html");
				}
				else if (currentSheet.Name == LocalizationHelper.LoadString( "screenpop", resourceManager ))
				{
					ShowHelp("Displpop.html");
				}
				else if (currentSheet.Name == LocalizationHelper.LoadString( "pimintegration", resourceManager ))
				{
					ShowHelp("ChangePIM.html");
				}
				else if (currentSheet.Name == LocalizationHelper.LoadString( "presenceandavailability", resourceManager ))
				{
                    ShowHelp("Advisory.html");
				}
				else if (currentSheet.Name == LocalizationHelper.LoadString( "knowledgemanagementname", resourceManager ))
				{
					ShowHelp("IndexDocs.html");
				}
				else if (currentSheet.Name == LocalizationHelper.LoadString( "startupproperty", resourceManager ))
				{
					ShowHelp("Startup.html");
				}
				else if (currentSheet.Name == LocalizationHelper.LoadString( "webwindow", resourceManager ))
				{
					ShowHelp("Displwebwindow.html");
				}
				else if (currentSheet.Name == LocalizationHelper.LoadString( "teleworker", resourceManager ))
				{
					ShowHelp("StartTW.html");
				}
				else if (currentSheet.Name == LocalizationHelper.LoadString( "callnotification", resourceManager ))
				{
					ShowHelp("Displpop.html");
				}
				else
				{
					ShowHelp("");
				}
			}
			
			base.OnHelpRequested(hevent);
		}

		void OnConfigurationWindowListMouseDown(object sender, MouseEventArgs e)
		{
			// Checked on every mouse press on the list so the selection can't change behind an
			// open dialog.
			if (this.dialogHolder.ShowingDialog)
			{
				this.configurationWindowList1.CanChangeSelection = false;
			}
			else
			{
				this.configurationWindowList1.CanChangeSelection = true;
			}
		}


		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			ComboBoxControl box = this.ActiveControl as ComboBoxControl;
			// With KeyPreview on, the form sees keys first; a dropped-down combo box keeps Escape
			// so it can close its own list.
			if( box != null && box.DroppedDown )
			{
				return;
			}

			if( e.KeyCode == Keys.Escape )
			{
				// Escape takes the same path as Cancel, including the unsaved-changes warning.
				this.OnCancelButtonClick( this, e );
				e.Handled = true;
			}
		}

		#endregion

		/// <summary>
		/// Standard Win32 window-style bits, used in CreateParams below.
		/// </summary>
		const int WS_MAXIMIZEBOX = 0x00010000;
		const int WS_MINIMIZEBOX = 0x00020000;
		const int WS_SYSMENU = 0x00080000;

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams retval = base.CreateParams;
				// Adds the minimize-box and system-menu bits and then clears the maximize-box bit,
				// so the borderless window can be minimized but never maximized.
				retval.Style |= WS_MINIMIZEBOX | WS_SYSMENU;
				retval.Style &= ~WS_MAXIMIZEBOX;
				return retval;
			}
		}

		#endregion

		public int CurrentPropertySheetIndex
		{
			get
			{
				return this.configurationWindowList1.SelectedIndex;
			}
			set
			{
				// Skipping the current index avoids raising SelectedIndexChanged again; an index
				// equal to or beyond the item count is ignored.
				if( value == configurationWindowList1.SelectedIndex )
					return;

				if( value < this.configurationWindowList1.Items.Count )
				{
					this.configurationWindowList1.SelectedIndex = value;
				}
			}
		}
	}
}
