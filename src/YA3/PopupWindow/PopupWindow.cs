/*
 * Base class for borderless popup forms that appear without taking focus and come to the front
 * each time they become visible. The constructor subscribes to application color changes and
 * Dispose unsubscribes. The disposed flag stops color and deactivate callbacks from touching
 * controls that are being torn down. Subclasses get a name label, an icon panel, an animation
 * timer, and a contact lookup that caches the contacts service.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;

using SyriFen.Framework;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Telephony;
using SyriFen.Library;
using SyriFen.Presence.WiredRedService;

namespace SyriFen.YA3.PopupWindow
{
	/// <summary>
	/// PopupWindow superclass. A popup window used in YA3.
	/// </summary>
	internal class PopupWindow : System.Windows.Forms.Form
	{
		bool disposed;

		private SyriFen.Controls.GradientPanel gradientPanel1;
		protected SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.SideBarControl sideBarControl1;
		protected SyriFen.Controls.RichLabelControl nameLabel;
		protected SyriFen.Controls.ExpandablePanelOfIcons expandablePanelOfIcons1;
		/// <summary>
		/// The interval is 25 ms, about 40 ticks per second; this class neither starts the timer
		/// nor handles its ticks.
		/// </summary>
		private System.Windows.Forms.Timer animationTimer;
		private System.ComponentModel.IContainer components;

		public System.Windows.Forms.Timer AnimationTimer
		{
			get
			{
				return this.animationTimer;
			}
		}


		public PopupWindow()
		{
			InitializeComponent();

			SyriFen.Controls.Library.AppColors.Changed += new MethodInvoker(this.OnStockPaintObjectsChanged);

			SyriFen.Library.Advisory.AudibleAlerts.Monitor(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Set before anything is released, so callbacks that arrive during teardown return
			// early.
			this.disposed = true;
			if(disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}

				// AppColors.Changed is a static event, so without this removal it would keep a
				// reference to the form.
				SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(this.OnStockPaintObjectsChanged);
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PopupWindow));
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.expandablePanelOfIcons1 = new SyriFen.Controls.ExpandablePanelOfIcons();
			this.nameLabel = new SyriFen.Controls.RichLabelControl();
			this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
			this.animationTimer = new System.Windows.Forms.Timer(this.components);
			this.gradientPanel1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
			resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.PanelBorderStyle.Bottom = true;
			this.gradientPanel1.PanelBorderStyle.Dark = false;
			this.gradientPanel1.PanelBorderStyle.Left = true;
			this.gradientPanel1.PanelBorderStyle.Right = true;
			this.gradientPanel1.PanelBorderStyle.Top = true;
			// 
			// dialogBackgroundControl1
			// 
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Controls.Add(this.expandablePanelOfIcons1);
			this.dialogBackgroundControl1.Controls.Add(this.nameLabel);
			this.dialogBackgroundControl1.Dark = false;
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// expandablePanelOfIcons1
			// 
			resources.ApplyResources(this.expandablePanelOfIcons1, "expandablePanelOfIcons1");
			this.expandablePanelOfIcons1.Name = "expandablePanelOfIcons1";
			// 
			// nameLabel
			// 
			resources.ApplyResources(this.nameLabel, "nameLabel");
			this.nameLabel.Name = "nameLabel";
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
			this.sideBarControl1.HasMinimizeButton = false;
			this.sideBarControl1.MinimizeButton_ToolTip = "";
			this.sideBarControl1.Name = "sideBarControl1";
			this.sideBarControl1.Resizable = false;
			this.sideBarControl1.TabStop = false;
			this.sideBarControl1.UserMovable = false;
			this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClick);
			// 
			// animationTimer
			// 
			this.animationTimer.Interval = 25;
			// 
			// PopupWindow
			// 
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.sideBarControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PopupWindow";
			this.gradientPanel1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion


		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				CreateParams result;
				result = base.CreateParams;
				result.ClassStyle |= 512;
				return result;
			}
		}

		/// <summary>
		/// With true, Show does not activate the form; OnVisibleChanged then raises it without
		/// moving focus.
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		protected virtual void OnStockPaintObjectsChanged()
		{
			if (disposed)
				return;

			expandablePanelOfIcons1.BackColor = SyriFen.Controls.Library.AppColors.FlatArea.Basis.Color;

			this.Refresh();
		}

		protected virtual void OnCloseButtonClick() 
		{
			// Hiding keeps the form and its handle, so it can be shown again.
			this.Hide();
		}

		#region events

		protected override void OnActivated(EventArgs e)
		{
			this.sideBarControl1.Dimmed = false;
		}

		protected override void OnDeactivate(EventArgs e)
		{
			if(!disposed)
				this.sideBarControl1.Dimmed = true;
			base.OnDeactivate(e);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);

			if(this.Visible)
			{
				SyriFen.Library.Win32Utility.BringToFrontWithoutFocus(this.Handle);				
			}
		}		
		#endregion

		private SyriFen.Contacts.ContactsService contactsService;
		protected IContact FindIContact(IWiredRedContact wrc)
		{
			// get this service reference once per instance
			if( this.contactsService == null )
			{
				// The lookup uses the service's full type name and is done once per instance, on
				// the first call.
				this.contactsService = (SyriFen.Contacts.ContactsService) SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Contacts.ContactsService).FullName);
				
				// should always be there, our prereqs guarantee it
				if( contactsService == null )
					throw new ApplicationException("Could not find ContactsService.");
			}

			// Matches are found by the messenger login name, and only the first match is returned;
			// null comes back when the service returns null.
			SyriFen.Contacts.IContact[] matches = contactsService.GetContactsByMessengerLoginName(wrc.LoginName);
			if( matches != null )
				return matches[0];
			return null;
		}
	}
}
