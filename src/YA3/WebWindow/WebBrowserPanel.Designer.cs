using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using AxSHDocVw;

using SyriFen.YA3.Interop;

namespace SyriFen.YA3.WebWindow
{
	partial class WebBrowserPanel
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel panel1;
		private AxSHDocVw.AxWebBrowser browser;

		#region Windows Form Designer generated code

		/// <summary>
		/// Given a VK_ constant, this method returns a negative value if the key is currently
		/// down.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("User32.Dll", EntryPoint = "GetAsyncKeyState")]
		static extern short GetAsyncKeyState(int vKey);

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WebBrowserPanel));
			this.panel1 = new System.Windows.Forms.Panel();
			this.browser = new AxSHDocVw.AxWebBrowser();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.browser)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.browser);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// browser
			// 
			resources.ApplyResources(this.browser, "browser");
			this.browser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("browser.OcxState")));
			this.browser.DocumentComplete += new AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEventHandler(this.browser_DocumentComplete);
			// 
			// WebBrowserPanel
			// 
			this.Controls.Add(this.panel1);
			this.Name = "WebBrowserPanel";
			resources.ApplyResources(this, "$this");
			this.ForeColorChanged += new System.EventHandler(this.WebBrowserPanel_ForeColorChanged);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.browser)).EndInit();
			this.ResumeLayout(false);
		}

		protected virtual int ShowContextMenu(int dwID, SyriFen.YA3.Interop.POINT pt, object pcmdtReserved, object pdispReserved)
		{
			Point menuPos = new Point(pt.x, pt.y);

			menuPos = this.PointToClient(menuPos);

			this.menu = InitializeMenu();

			this.menu.Show(this, menuPos);

			return 0;
		}

		#endregion
	}
}
