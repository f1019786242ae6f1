/*
 * Provides the configuration sheet for the web window: a check box that turns the window on and a
 * URL box. Outside design mode the controls exist only after Initialize runs, so the host must
 * call Initialize before Load. Load fills the controls from AppSettingsService through Reset and
 * then hooks the change handlers. Those handlers copy values into the url and showWebWindow fields
 * and raise Changed. Validate normalises and checks the URL, reporting errors through the dialog
 * holder. Save writes the settings back and runs the "ShowWebWindow" action.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Text;

namespace SyriFen.YA3.ConfigurationWindow
{
	public class WebWindowPropertySheet : System.Windows.Forms.UserControl, IPropertySheet, IDialogHolderClient
	{
		private SyriFen.Controls.CheckBoxControl displayCheckBox;

		private SyriFen.Controls.TextBoxControl urlTextBox;
		private System.Windows.Forms.Label richLabelControl1;
		private SyriFen.Controls.DialogInnerPanel innerPanel;
		private System.Windows.Forms.Label richLabelControl2;
		private bool showWebWindow;
		private string url;
		private readonly string name;
		private DialogHolder theDialogHolder;

		private System.Windows.Forms.Label labelTitle;
		private AppSettingsService appSettings;
		private readonly System.ComponentModel.Container components;
		private PropertySheetChangedEventHandler changedHandler;

		public WebWindowPropertySheet(string name)
		{
			// Designer support only; at run time the control tree is built later by Initialize.
			if (this.DesignMode)
			{
				InitializeComponent();
			}
			this.name = name;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// Mirrors the URL text alignment to the reading direction; urlTextBox must already exist
		/// when this fires.
		/// </summary>
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			if (RightToLeft == RightToLeft.Yes)
			{
				urlTextBox.TextAlign = HorizontalAlignment.Right;
			}
			else
			{
				urlTextBox.TextAlign = HorizontalAlignment.Left;
			}
			base.OnRightToLeftChanged(e);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebWindowPropertySheet));
			this.urlTextBox = new SyriFen.Controls.TextBoxControl();
			this.richLabelControl1 = new SyriFen.Controls.FlatLabel();
			this.displayCheckBox = new SyriFen.Controls.CheckBoxControl();
			this.innerPanel = new SyriFen.Controls.DialogInnerPanel();
			this.labelTitle = new SyriFen.Controls.FlatLabel();
			this.richLabelControl2 = new SyriFen.Controls.FlatLabel();
			this.innerPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// urlTextBox
			// 
			resources.ApplyResources(this.urlTextBox, "urlTextBox");
			this.urlTextBox.AllowDrop = true;
			this.urlTextBox.Name = "urlTextBox";
			this.urlTextBox.DragDrop += new DragEventHandler(OnUrlTextBoxDragDrop);
			this.urlTextBox.DragEnter += new DragEventHandler(OnUrlTextBoxDragEnter);
			// 
			// richLabelControl1
			// 
			resources.ApplyResources(this.richLabelControl1, "richLabelControl1");
			this.richLabelControl1.Name = "richLabelControl1";
			// 
			// displayCheckBox
			// 
			this.displayCheckBox.ForeColor = SystemColors.ControlText;
			resources.ApplyResources(this.displayCheckBox, "displayCheckBox");
			this.displayCheckBox.Name = "displayCheckBox";
			// 
			// innerPanel
			// 
			this.innerPanel.Controls.Add(this.labelTitle);
			this.innerPanel.Controls.Add(this.richLabelControl2);
			this.innerPanel.Controls.Add(this.displayCheckBox);
			this.innerPanel.Controls.Add(this.richLabelControl1);
			this.innerPanel.Controls.Add(this.urlTextBox);
			this.innerPanel.CurveHeight = 5;
			resources.ApplyResources(this.innerPanel, "innerPanel");
			this.innerPanel.Name = "innerPanel";
			// 
			// labelTitle
			// 
			resources.ApplyResources(this.labelTitle, "labelTitle");
			this.labelTitle.Name = "labelTitle";
			// 
			// richLabelControl2
			// 
			resources.ApplyResources(this.richLabelControl2, "richLabelControl2");
			this.richLabelControl2.Name = "richLabelControl2";
			// 
			// WebWindowPropertySheet
			// 
			this.Controls.Add(this.innerPanel);
			this.Name = "WebWindowPropertySheet";
			resources.ApplyResources(this, "$this");
			this.innerPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		/// <summary>
		/// Offers a copy effect only for string data that parses as an absolute http or https URI,
		/// so other drags show the no-drop cursor.
		/// </summary>
		private void OnUrlTextBoxDragEnter(object sender, DragEventArgs e)
		{
			string url = (string) e.Data.GetData(typeof(string));
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Repeats the scheme check because the drop handler sees the data again; an accepted URL
		/// replaces the box text and so raises TextChanged.
		/// </summary>
		private void OnUrlTextBoxDragDrop(object sender, DragEventArgs e)
		{
			string url = (string) e.Data.GetData(typeof(string));
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https"))
			{
				urlTextBox.Text = url;
			}
		}

		private void OnDisplayCheckBoxCheckedChanged(object sender, EventArgs e)
		{
			showWebWindow = displayCheckBox.Checked;
			RaiseChanged();
		}

		/// <summary>
		/// A snapshot of the handler field is not taken; the call happens on the UI thread that
		/// raised the control event.
		/// </summary>
		private void RaiseChanged()
		{
			PropertySheetChangedEventArgs e = new PropertySheetChangedEventArgs();
			if (changedHandler != null)
			{
				changedHandler(this, e);
			}
		}

		private void OnUrlTextBoxTextChanged(object sender, EventArgs e)
		{
			url = urlTextBox.Text;
			RaiseChanged();
		}

		/// <summary>
		/// A check box difference counts only when the window is not forced on, and a URL
		/// difference counts only when the user may edit it. Otherwise a disabled control can never
		/// make the sheet dirty.
		/// </summary>
		private bool SettingsChanged()
		{
			if (appSettings.WebShowWebWindow != displayCheckBox.Checked)
			{
				if(!appSettings.WebAlwaysOn)
					return true;
			}

			if(appSettings.WebUserModifiable)
			{
				if(appSettings.WebURL != urlTextBox.Text)
					return true;
			}
			return false;
		}

		public event PropertySheetChangedEventHandler Changed
		{
			// Subscriptions are serialised on this instance's lock.
			add
			{
				lock (this)
				{
					changedHandler += value;
				}
			}
			remove
			{
				lock (this)
				{
					changedHandler -= value;
				}
			}
		}
		bool IPropertySheet.QueryClose()
		{
			return true;
		}
		bool IPropertySheet.Dirty
		{
			get
			{
				return SettingsChanged();
			}
		}
		string IPropertySheet.Name
		{
			get
			{
				return name;
			}
		}
		string IPropertySheet.SortName
		{
			get
			{
				// Fixed text used to order the sheet, independent of the localised name.
				return "Web Window";
			}
		}
		Panel IPropertySheet.Content
		{
			get
			{
				return innerPanel;
			}
		}
		void IPropertySheet.Reset()
		{
			// Reloads the settings service on every reset, so Save and SettingsChanged depend on
			// Reset having run first.
			appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

			if(appSettings.WebUserModifiable)
			{
				this.url = this.urlTextBox.Text = appSettings.WebURL;
				this.urlTextBox.Enabled = true;
				this.richLabelControl1.Enabled = true;
			}
			else
			{
				this.url = this.urlTextBox.Text = appSettings.WebDefaultURL;
				this.urlTextBox.Enabled = false;
				this.richLabelControl1.Enabled = false;
			}

			// Always-on forces the box checked and locked. Otherwise the box is enabled when the
			// URL is editable or the fixed URL exceeds 7 characters. For example, an 8-character
			// default enables it and an empty one disables it. showWebWindow is true only for an
			// enabled, checked box.
			if(appSettings.WebAlwaysOn)
			{
				this.displayCheckBox.Checked = true;
				this.displayCheckBox.Enabled = false;
				this.showWebWindow = true;
			}
			else
			{
				this.displayCheckBox.Checked = appSettings.WebShowWebWindow;
				this.displayCheckBox.Enabled = (((appSettings.WebUserModifiable)) || StringTools.NotNull(urlTextBox.Text).Length > 7);
				this.showWebWindow = (this.displayCheckBox.Enabled && this.displayCheckBox.Checked);
			}
		}
		bool IPropertySheet.Validate()
		{
			try
			{
				if(url == null)
					return true;
				if (url.ToLower() == "about:blank" || url.Length == 0)
					return true;
				if(url.IndexOf("://") < 0 && url != "about:blank")
				{
					url = "http://" + url;
					urlTextBox.Text = url;
				}
				if (!showWebWindow)
					return true;

				Uri uri = new Uri(url);
			}
			catch (UriFormatException )
			{
				// Needs SetDialogHolder to have been called, since the error dialog is handed to
				// the holder.
				SyriFen.Controls.MessageBoxForm dialog = SyriFen.Controls.MessageHelper.ShowMessage("errorwebwindow", "errorlowercase",
					"invalidurl", null, ResourceHelper.GetResourceManager());

				theDialogHolder.Dialog = dialog;
				return false;
			}
			return true;
		}

		public void Initialize()
		{
			InitializeComponent();
		}

		void IPropertySheet.Load()
		{
			((IPropertySheet)this).Reset();
			this.urlTextBox.TextChanged += new EventHandler(OnUrlTextBoxTextChanged);
			this.displayCheckBox.CheckedChanged += new EventHandler(OnDisplayCheckBoxCheckedChanged);
		}

		void IPropertySheet.Save()
		{
			appSettings.WebShowWebWindow = this.displayCheckBox.Checked;
			appSettings.WebURL = url = this.urlTextBox.Text;
			// If the settings service reports a non-empty URL after an empty one was stored, that
			// value is copied back into the field and the box.
			if (url == string.Empty && appSettings.WebURL != string.Empty)
			{
				url = this.urlTextBox.Text = appSettings.WebURL;
			}

			ActionListService actionList = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			// The action receives the stored show flag and URL, in that order.
			actionList.ExecuteAction("ShowWebWindow", this, new object[]{appSettings.WebShowWebWindow, appSettings.WebURL});
		
			return;
		
		}

		#region IDialogHolderClient Members

		public void SetDialogHolder(DialogHolder dialogHolder)
		{
			theDialogHolder = dialogHolder;
		}

		#endregion
	}
}
