/*
 * Nests a WebBrowserPanel inside styled dialog panels and exposes it read-only; the string
 * constructor sets the panel's default URL and navigates there.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SyriFen.YA3.WebWindow
{
	/// <summary>
	/// Hosts a WebBrowserPanel inside the styled dialog panels.
	/// </summary>
	public partial class WebBrowserWindow : System.Windows.Forms.UserControl
	{
		private SyriFen.Controls.GradientPanel gradientPanel1;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel1;
		private WebBrowserPanel webBrowserPanel;

		public SyriFen.YA3.WebWindow.WebBrowserPanel WebBrowserPanel
		{
			get
			{
				return this.webBrowserPanel;
			}
		}

		public WebBrowserWindow()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			this.RightToLeft = System.Windows.Forms.RightToLeft.No;

			this.TabStop = false;
		}

		public WebBrowserWindow(string defaultUrl) : this()
		{
			try
			{
				// Parsed only to validate: a malformed string is logged and skips the DefaultUrl
				// setter, which would otherwise show a message box. The panel then keeps its
				// designer-set "about:blank" and does not navigate.
				System.Uri urlObject = new Uri(defaultUrl);
				this.webBrowserPanel.DefaultUrl = defaultUrl;
				this.webBrowserPanel.Home();
			}
			catch (UriFormatException e)
			{
				SyriFen.Application.Log.LogError("WebWindow", "Invalid Uri in constructor", e);
			}
		}
	}
}
