namespace SyriFen.YA3.WebWindow
{
	partial class WebBrowserWindow
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region Windows Form Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				if (this.webBrowserPanel != null)
				{
					this.webBrowserPanel.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for the Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebBrowserWindow));
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.webBrowserPanel = new SyriFen.YA3.WebWindow.WebBrowserPanel();
			this.gradientPanel1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.dialogInnerPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
			resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
			this.gradientPanel1.Name = "gradientPanel1";
			this.gradientPanel1.PanelBorderStyle.Bottom = false;
			this.gradientPanel1.PanelBorderStyle.Dark = false;
			this.gradientPanel1.PanelBorderStyle.Left = false;
			this.gradientPanel1.PanelBorderStyle.Right = false;
			this.gradientPanel1.PanelBorderStyle.Top = false;
			// 
			// dialogBackgroundControl1
			// 
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel1);
			this.dialogBackgroundControl1.Dark = false;
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// dialogInnerPanel1
			// 
			this.dialogInnerPanel1.Controls.Add(this.webBrowserPanel);
			this.dialogInnerPanel1.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// webBrowserPanel
			// 
			this.webBrowserPanel.DefaultUrl = "about:blank";
			resources.ApplyResources(this.webBrowserPanel, "webBrowserPanel");
			this.webBrowserPanel.Name = "webBrowserPanel";
			this.webBrowserPanel.TabStop = false;
			// 
			// WebBrowserWindow
			// 
			this.Controls.Add(this.gradientPanel1);
			this.Name = "WebBrowserWindow";
			resources.ApplyResources(this, "$this");
			this.gradientPanel1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.dialogInnerPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		#endregion
	}
}
