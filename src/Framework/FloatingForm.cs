namespace SyriFen.Framework
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	/// <summary>
	/// Summary description for FloatingForm.
	/// </summary>
	public class FloatingForm : SyriFen.Controls.MenuForm
	{
		private System.ComponentModel.IContainer components;
		protected DockablePanel dockablePanel;

		/// <summary>
		/// Gets or sets the DockablePanel of this floating form.
		/// </summary>
		public DockablePanel DockablePanel
		{
			get{return dockablePanel;}
			set{dockablePanel = value;}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public FloatingForm()
		{
			InitializeComponent();
			// dockablePanel only exists after InitializeComponent, so this must follow it.
			this.dockablePanel.OriginalOwnerForm = this;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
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
			this.dockablePanel = new SyriFen.Framework.DockablePanel();
			this.SuspendLayout();
			// 
			// dockablePanel
			// 
			this.dockablePanel.HelpString = null;
			this.dockablePanel.Location = new System.Drawing.Point(0, 0);
			this.dockablePanel.Name = "dockablePanel";
			this.dockablePanel.Size = new System.Drawing.Size(360, 140);
			this.dockablePanel.TabIndex = 1;
			// 
			// FloatingForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(372, 146);
			this.Controls.Add(this.dockablePanel);
			this.Name = "FloatingForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "";
			this.ResumeLayout(false);
		}
		#endregion

		
		/// <summary>
		/// OnSizeChanged.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// Update processes pending paint messages immediately after the resize.
			Update();
		}

		/// <summary>
		/// OnVisibleChanged.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// This runs on every visibility change, on hiding as well as on showing.
			CheckLocation();
		}

		/// <summary>
		/// Keep form completely on its screen.
		/// </summary>
		private void CheckLocation()
		{
			SyriFen.Library.Win32Utility.ManagedWindowPlacement windowPlacement = new SyriFen.Library.Win32Utility.ManagedWindowPlacement();
			SyriFen.Library.Win32Utility.GetWindowPlacement((uint)(int)this.Handle, windowPlacement);
			
			// The monitor is chosen by the top-left corner of the normal placement. Every check
			// below compares the placement read before any move. When the window is larger than
			// the working area, the bottom and right checks run last, so the bottom and right
			// edges are the ones aligned.
			Point position = new Point(windowPlacement.normalPosition.x, windowPlacement.normalPosition.y);
			
			// Get the working area for the monitor
			Rectangle r = Screen.GetWorkingArea(position);

			
			// First, check left edge.
			if(windowPlacement.normalPosition.x < r.Left)
				this.Left = r.Left;

			// Second, check top edge.
			if(windowPlacement.normalPosition.y < r.Top)
				this.Top = r.Top;

			// Third, check bottom edge.
			if(windowPlacement.normalPosition.bottom > r.Bottom)
				this.Top = r.Bottom - (windowPlacement.normalPosition.bottom - windowPlacement.normalPosition.y);
			
			// Fourth, check right edge.
			if(windowPlacement.normalPosition.right > r.Right)
				this.Left = r.Right - (windowPlacement.normalPosition.right - windowPlacement.normalPosition.x);
		}
	}
}
