using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using AxSHDocVw;
using SyriFen;
using SyriFen.YA3.Interop;

namespace SyriFen.YA3.WebWindow
{
	/// <summary>
	/// The WebBrowserPanel provides access to a webbrowser control.
	/// It also acts as the host for the embedded control, receiving
	/// container messages from the embedded control.
	/// </summary>
	public partial class WebBrowserPanel : UserControl, SyriFen.YA3.Interop.IDocHostUIHandler, SyriFen.YA3.Interop.IOleClientSite, SyriFen.YA3.Interop.IOleContainer, SyriFen.YA3.Interop.IAdviseSink, SyriFen.YA3.Interop.IOleInPlaceSite
	{
		/// <summary>
		/// Visited addresses in load order, oldest first, without duplicates and holding at most
		/// MaxUrls entries; it feeds the history submenu.
		/// </summary>
		StringCollection linksVisited;
		System.Windows.Forms.ContextMenu menu;
		System.Windows.Forms.MenuItem backMenuItem;
		System.Windows.Forms.MenuItem forwardMenuItem;
		System.Windows.Forms.MenuItem menuItem1;
		System.Windows.Forms.MenuItem bulletinsMenu;
		private System.Drawing.SolidBrush foreColorBrush;

		// The Url displayed by Home().
		private Uri defaultUrl = new Uri("about:blank");
		/// <summary>
		/// With 10, loading an eleventh new address drops the oldest one, so the history submenu
		/// never lists more than ten entries.
		/// </summary>
		private readonly int MaxUrls = 10;

		/// <summary>
		/// Constructor initialized the COM control and registers for message notification.
		/// </summary>
		public WebBrowserPanel()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			// Required or the embedded control renders visibly differently.
			((AxHost)browser).RightToLeft = false;

			// Menu items are owner-drawn with this brush, so it has to track ForeColor;
			// WebBrowserPanel_ForeColorChanged updates its color rather than replacing it.
			foreColorBrush = new SolidBrush(this.ForeColor);

			// Registers this control as the controlling host for all
			// container messages from the embedded control.
			this.RegisterControllingHost();

			// Initialize the url visited collection.
			linksVisited = new System.Collections.Specialized.StringCollection();
		}

		/// <summary>
		/// Display the given Url in the browser window.
		/// </summary>
		/// <param name="url">The Url of the page to view.</param>
		public void Navigate(string url)
		{
			try
			{
				// A malformed string is logged and ignored, so callers get no exception and the
				// current page stays shown.
				System.Uri urlObject = new Uri(url);

				this.Navigate(urlObject);
			}
			catch (UriFormatException e)
			{
				SyriFen.Application.Log.LogError("WebWindow", "Invalid Uri in Navigate()", e);
			}
		}

		/// <summary>
		/// Display the previously displayed Url in the browser window.
		/// </summary>
		public void Back()
		{
			try
			{
				// The control throws a COMException when there is no earlier page; it is swallowed
				// so that the menu item simply does nothing.
				browser.GoBack();
			}
			catch (COMException)
			{
			}
		}

		/// <summary>
		/// Move the control forward to the page displayed in the browser prior to the most recent call to Back().
		/// </summary>
		public void Forward()
		{
			try
			{
				// As with Back, this throws when there is no later page, and the exception is
				// swallowed.
				browser.GoForward();
			}
			catch (COMException)
			{
			}
		}

		/// <summary>
		/// Display the DefaultUrl in the browser window.
		/// </summary>
		public void Home()
		{
			if (defaultUrl != null)
			{
				this.Navigate(defaultUrl);
			}
		}

		/// <summary>
		/// Refreshes the currect page in the browser window.
		/// </summary>
		public void RefreshBrowser()
		{
			try
			{
				// 3 == REFRESH_COMPLETELY
				object level = 3;
				// If the full refresh throws, the plain Refresh below is tried instead; an
				// exception from that fallback is not caught.
				browser.Refresh2(ref level);
				FindFocus(this);
			}
			catch
			{
				browser.Refresh();
			}
		}

		/// <summary>
		/// This is a callback method from the 
		/// embedded control (ExplorerXP).  We use this 
		/// method to set the flags what will be used to customize 
		/// the embedded control.  This is like setting the Silent 
		/// property on the embedded control, but this method allows 
		/// us to set control flags that are not available as properties.
		///</summary>
		[DispId(Constants.DISPID_AMBIENT_DLCONTROL)]
		public int setFlags()
		{
			// The embedded control reads this ambient property to decide what it may download and
			// run. Clearing AllowScripts and AllowFrames, for example, gives NO_SCRIPTS |
			// NO_FRAMEDOWNLOAD | SILENT. The property setters only store their flags, so a change
			// only applies when the control next asks for this value.
			int flags = 0;
			if ((this.allowJava == false))
			{
				flags = (flags |
					(int)SyriFen.YA3.Interop.DLCTL.NO_JAVA);
			}
			if ((this.allowScripts == false))
			{
				flags = (flags |
					(int)SyriFen.YA3.Interop.DLCTL.NO_SCRIPTS);
			}
			if ((this.downloadImages == true))
			{
				flags = (flags |
					(int)SyriFen.YA3.Interop.DLCTL.DLIMAGES);
			}
			if ((this.allowFrames == false))
			{
				flags = (flags |
					(int)SyriFen.YA3.Interop.DLCTL.NO_FRAMEDOWNLOAD);
			}
			// SILENT is always set, whatever the other options are.
			flags = (flags |
				(int)SyriFen.YA3.Interop.DLCTL.SILENT);

			return flags;
		}

		/// <summary>
		/// This is an override of the base ProcessCmdKey method.  
		/// It reports which child control has the focus before the normal key processing.
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
		{
			FindFocus(this);

			return base.ProcessCmdKey(ref msg, keyData);
		}



		protected void FindFocus(System.Windows.Forms.Control control)
		{
			foreach (System.Windows.Forms.Control c in control.Controls)
			{
				if (c.ContainsFocus)
				{
					// This only writes to the console; focus itself is not changed.
					System.Console.WriteLine(c.Name + " contains focus.");
					// The recursion follows only the branch that holds focus, so each level of the
					// chain to the focused control is printed.
					FindFocus(c);
				}
			}
		}

		/// <summary>
		/// This an override of the Dispose method which takes care
		/// of disposing the browser, the menu items, the panel and the brush.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				//Alert the control that it should release its references as well.
				if ((object)this.browser != null)
				{
					this.browser.Dispose();
				}

				if (this.menu != null)
				{
					this.menu.Dispose();
				}

				if (this.backMenuItem != null)
					this.backMenuItem.Dispose();

				if (this.forwardMenuItem != null)
					this.forwardMenuItem.Dispose();

				if (this.bulletinsMenu != null)
					this.bulletinsMenu.Dispose();

				if (this.panel1 != null)
					this.panel1.Dispose();

				if (this.foreColorBrush != null)
					this.foreColorBrush.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Fires the ShowScrollBarsChanged event (if it has been initialized)
		/// and refreshes the browser.
		/// </summary>
		protected virtual void OnShowScrollBarsChanged()
		{
			if (this.ShowScrollBarsChanged != null)
			{
				this.ShowScrollBarsChanged(this, EventArgs.Empty);
			}
			// Raising the event also reloads the page completely, so that the new setting is used.
			RefreshBrowser();
		}

		/// <summary>
		/// Delegate that is fired when the browser raises the DocumentComplete
		/// event.
		///</summary>
		public event DocumentCompleteEventHandler DocumentComplete;

		/// <summary>
		/// Fires the DocumentComplete event (if it has been initialized).
		///</summary>
		protected virtual void OnDocumentComplete(DocumentCompleteEventArgs e)
		{
			if (this.DocumentComplete != null)
			{
				this.DocumentComplete(this, e);
			}
		}

		/// <summary>
		/// This defines the URL of the page to be displayed by default.
		/// </summary>
		[Category("Browser")]
		public string DefaultUrl
		{
			get
			{
				if (defaultUrl != null)
				{
					return defaultUrl.ToString();
				}

				return String.Empty;
			}
			set
			{
				Uri newDefaultUrl = null;

				try
				{
					// An invalid value leaves the previous default in place after showing the
					// error. The setter never raises DefaultUrlChanged.
					newDefaultUrl = new System.Uri(value);
				}
				catch (UriFormatException e)
				{
					System.Windows.Forms.MessageBox.Show(e.Message);
				}

				if (newDefaultUrl != null)
				{
					defaultUrl = newDefaultUrl;
				}
			}
		}

		/// <summary>
		/// This event occurs when the default URL property changes.
		/// </summary>
		public event System.EventHandler DefaultUrlChanged;

		/// <summary>
		/// Fires the DefaultUrlChanged event (if it has been initialized).
		/// </summary>
		protected virtual void OnDefaultUrlChanged()
		{
			if (this.DefaultUrlChanged != null)
			{
				this.DefaultUrlChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets the URL of the page currently being displayed.
		/// </summary>
		[Browsable(false)]
		public string Url
		{
			get
			{
				return browser.LocationURL;
			}
		}

		/// <summary>
		/// Gets the title of the current document.
		/// </summary>
		[Browsable(false)]
		public string Title
		{
			get
			{
				return browser.LocationName;
			}
		}

		/// <summary>
		/// Specifies whether the browser should download and display
		/// images.
		/// </summary>
		[Category("Browser")]
		[DefaultValue(true)]
		public bool DownloadImages
		{
			get
			{
				return downloadImages;
			}
			set
			{
				downloadImages = value;
			}
		}

		/// <summary>
		/// Specifies whether the browser will execute script code in a Web page
		/// </summary>
		[Category("Browser")]
		[DefaultValue(true)]
		public bool AllowScripts
		{
			get
			{
				return allowScripts;
			}
			set
			{
				allowScripts = value;
			}
		}

		/// <summary>
		/// Specifies whether the browser will run Java applets in a Web page.
		/// </summary>
		[Category("Browser")]
		[DefaultValue(true)]
		public bool AllowJava
		{
			get
			{
				return allowJava;
			}
			set
			{
				allowJava = value;
			}
		}

		/// <summary>
		/// Specifies whether the browser will load frames in a Web page.
		/// </summary>
		[Category("Browser")]
		[DefaultValue(true)]
		public bool AllowFrames
		{
			get
			{
				return allowFrames;
			}

			set
			{
				allowFrames = value;
			}
		}

		/// <summary>
		/// Fires when the scroll bar setting changes.
		///</summary>
		public event System.EventHandler ShowScrollBarsChanged;

		private bool downloadImages = true;
		private bool allowScripts = true;
		private bool allowJava = true;
		private bool allowFrames = true;

		#region IDocHostUIHandler Members

		/// <summary>
		/// The explicit interface member forwards to the virtual method, so derived classes can
		/// replace the menu. Returning 0 (S_OK) stops the browser from showing its own menu.
		/// </summary>
		int IDocHostUIHandler.ShowContextMenu(int dwID, POINT pt, object pcmdtReserved, object pdispReserved)
		{
			return this.ShowContextMenu(dwID, pt, pcmdtReserved, pdispReserved);
		}

		#endregion

		//***************************************
		// PROTECTED METHODS
		//***************************************

		/// <summary>
		/// This method displays the requested Web page in the container window.
		/// </summary>
		protected virtual void Navigate(Uri url)
		{
			try
			{
				// empty objects for Navigate
				object o = null;

				// Navigate takes the optional arguments by ref, so one null object stands in for
				// all four of them.
				browser.Navigate(url.ToString(), ref o, ref o, ref o, ref o);
			}
			catch (Exception ex)
			{
				SyriFen.Application.Log.LogException("WebWindow", ex);
			}
		}

		//***************************************
		// PRIVATE METHODS
		//***************************************

		/// <summary>
		/// This method registers this class as the host for all messages received from 
		/// the embeded control.  It basically gets an IOleObject pointer to the embedded 
		/// control, then it calls IOleObject.SetClientSite(this).
		///</summary>
		protected void RegisterControllingHost()
		{
			// Installing this object as the client site is what makes the control call the
			// IDocHostUIHandler members below and read setFlags. It runs in the constructor, right
			// after InitializeComponent has created the control.
			object ocx = ((AxHost)browser).GetOcx();

			SyriFen.YA3.Interop.IOleObject oleObj = ocx as SyriFen.YA3.Interop.IOleObject;

			if (oleObj != null)
			{
				oleObj.SetClientSite(this);
			}
		}

		/// <summary>
		/// This event handler changes the URL the browser is navigated to when the back button is clicked.
		///</summary>
		private void backMenuItem_Click(object sender, EventArgs e)
		{
			this.Back();
		}

		/// <summary>
		/// This event handler changes the URL the browser is navigated to when the forward button is clicked.
		///</summary>
		private void forwardMenuItem_Click(object sender, EventArgs e)
		{
			this.Forward();
		}

		/// <summary>
		/// This event handler is connected to the DocumentComplete event in the AxWebBrowser.  Its purpose is to 
		/// record each URL that is loaded in the browser in the visited links list.
		///</summary>
		private void browser_DocumentComplete(object sender, AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
		{
			// The event passes the URL as an object, so any value that is not a string is ignored
			// and no DocumentComplete is raised for it.
			string url = e.uRL as string;
			
			if (url != null)
			{
				// Revisiting an address keeps its original place in the list, so a page loaded
				// often can still be removed as the oldest.
				if (!this.linksVisited.Contains(url))
				{
					if (this.linksVisited.Count >= MaxUrls)
					{
						this.linksVisited.RemoveAt(0);
					}
					this.linksVisited.Add(url);
				}

				OnDocumentComplete(new DocumentCompleteEventArgs(url));
			}
		}

		/// <summary>
		/// Handles the link menu item click event for bulletins
		///</summary>
		private void OnBulletinClicked(object sender, EventArgs e)
		{
			UrlMenuItem item = sender as UrlMenuItem;

			if (item != null)
			{
				Navigate(item.Url);
			}
		}

		private void InitMenuItem(MenuItem menu)
		{
			menu.OwnerDraw = true;
			menu.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.menuItem_DrawItem);
			menu.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.menuItem_MeasureItem);
		}

		public System.Windows.Forms.ContextMenu InitializeMenu()
		{
			System.Windows.Forms.ContextMenu docMenu = new System.Windows.Forms.ContextMenu();
			// FindForm returns null when the panel is not on a form, and this line needs it to be
			// there.
			docMenu.RightToLeft = this.FindForm().RightToLeft;
			MenuItem tmp;
			tmp = new MenuItem();
			this.InitMenuItem(tmp);
			// Each call builds fresh items and overwrites these fields, so Dispose only reaches
			// the items from the most recent menu.
			this.backMenuItem = tmp;
			tmp = new MenuItem();
			this.InitMenuItem(tmp);
			this.forwardMenuItem = tmp;
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			tmp = new MenuItem();
			this.InitMenuItem(tmp);
			this.bulletinsMenu = tmp;
			docMenu.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[]{
													   this.backMenuItem,
													   this.forwardMenuItem,
													   this.menuItem1,
													   this.bulletinsMenu});
			// 
			// backMenuItem
			// 
			this.backMenuItem.Index = 0;
			this.backMenuItem.Text = SyriFen.Library.LocalizationHelper.LoadString("rs_back", ResourceHelper.GetResourceManager());
			this.backMenuItem.Click += new System.EventHandler(this.backMenuItem_Click);
			// 
			// forwardMenuItem
			// 
			this.forwardMenuItem.Index = 1;
			this.forwardMenuItem.Text = SyriFen.Library.LocalizationHelper.LoadString("forward", ResourceHelper.GetResourceManager());
			this.forwardMenuItem.Click += new System.EventHandler(this.forwardMenuItem_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 2;
			this.menuItem1.Text = "-";
			// 
			// bulletinsMenu
			// 
			this.bulletinsMenu.Index = 3;
			this.bulletinsMenu.Text = SyriFen.Library.LocalizationHelper.LoadString("rs_history", ResourceHelper.GetResourceManager());
			string s;
			UrlMenuItem item;
			foreach (string url in linksVisited)
			{
				s = "";
				item = new UrlMenuItem(url, "", new EventHandler(this.OnBulletinClicked));
				s = url;
				// Labels longer than 30 characters are cut to 30 characters plus "...", giving 33
				// visible characters. The full address is still what gets navigated to.
				if (url.Length > 30)
				{
					s = url.Substring(0, 30);
					s += "...";
				}
				item.Text = s;
				this.bulletinsMenu.MenuItems.Add(item);
			}

			return docMenu;
		}

		#region IOleContainer Members

		void SyriFen.YA3.Interop.IOleContainer.ParseDisplayName(object pbc, string pszDisplayName, int[] pchEaten, object[] ppmkOut)
		{
			// E_NOTIMPL
			throw new COMException("", unchecked((int)0x80004001));
		}

		void SyriFen.YA3.Interop.IOleContainer.EnumObjects(int grfFlags, object[] ppenum)
		{
			// E_NOTIMPL
			throw new COMException("", unchecked((int)0x80004001));
		}

		void SyriFen.YA3.Interop.IOleContainer.LockContainer(int fLock)
		{
			// Do nothing.
		}

		#endregion

		#region IAdviseSink Members

		void SyriFen.YA3.Interop.IAdviseSink.OnDataChange(object pFormatetc, object pStgmed)
		{
			// Do nothing.
		}

		void SyriFen.YA3.Interop.IAdviseSink.OnViewChange(int dwAspect, int lindex)
		{
			// Do nothing.
		}

		void SyriFen.YA3.Interop.IAdviseSink.OnRename(System.Runtime.InteropServices.ComTypes.IMoniker pmk)
		{
			// Do nothing.
		}

		void SyriFen.YA3.Interop.IAdviseSink.OnSave()
		{
			// Do nothing.
		}

		void SyriFen.YA3.Interop.IAdviseSink.OnClose()
		{
			// Do nothing.
		}

		#endregion

		#region IOleInPlaceSite Members

		IntPtr SyriFen.YA3.Interop.IOleInPlaceSite.GetWindow()
		{
			// Return our hwnd.
			return this.panel1.Handle;
		}

		void SyriFen.YA3.Interop.IOleInPlaceSite.ContextSensitiveHelp(int fEnterMode)
		{
			// Do nothing.
		}

		int SyriFen.YA3.Interop.IOleInPlaceSite.CanInPlaceActivate()
		{
			// 0 is S_OK, which allows the control to activate in place.
			return 0;
		}

		void SyriFen.YA3.Interop.IOleInPlaceSite.OnInPlaceActivate()
		{
			// Do nothing.
		}

		void SyriFen.YA3.Interop.IOleInPlaceSite.OnUIActivate()
		{
			// Do nothing.
		}

		void SyriFen.YA3.Interop.IOleInPlaceSite.GetWindowContext(out SyriFen.YA3.Interop.IOleInPlaceFrame ppFrame, out SyriFen.YA3.Interop.IOleInPlaceUIWindow ppDoc, RECT lprcPosRect, RECT lprcClipRect, tagOIFI lpFrameInfo)
		{
			// Return a null frame.
			ppFrame = null;
			ppDoc = null;
		}

		int SyriFen.YA3.Interop.IOleInPlaceSite.Scroll(tagSIZE scrollExtent)
		{
			// Do nothing.
			return 0;
		}

		void SyriFen.YA3.Interop.IOleInPlaceSite.OnUIDeactivate(int fUndoable)
		{
			// Do nothing.
		}

		void SyriFen.YA3.Interop.IOleInPlaceSite.OnInPlaceDeactivate()
		{
			// Do nothing.
		}

		void SyriFen.YA3.Interop.IOleInPlaceSite.DiscardUndoState()
		{
			// Do nothing.
		}

		void SyriFen.YA3.Interop.IOleInPlaceSite.DeactivateAndUndo()
		{
			// Do nothing.
		}

		int SyriFen.YA3.Interop.IOleInPlaceSite.OnPosRectChange(RECT lprcPosRect)
		{
			// Do nothing.
			return 0;
		}

		#endregion

		#region IDocHostUIHandler Members

		int SyriFen.YA3.Interop.IDocHostUIHandler.GetHostInfo(DOCHOSTUIINFO info)
		{
			int dwFlags = 0;
			// SCROLL_NO hides the document scroll bars, and DIALOG makes the content act like a
			// dialog.
			dwFlags |= (int)DOCHOSTUIFLAG.SCROLL_NO;
			dwFlags |= (int)DOCHOSTUIFLAG.NO3DBORDER;
			dwFlags |= (int)DOCHOSTUIFLAG.DIALOG;
			dwFlags |= (int)DOCHOSTUIFLAG.DISABLE_SCRIPT_INACTIVE;
			info.dwFlags = dwFlags;
			return 0;
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.ShowUI(int dwID, SyriFen.YA3.Interop.IOleInPlaceActiveObject activeObject, SyriFen.YA3.Interop.IOleCommandTarget commandTarget, SyriFen.YA3.Interop.IOleInPlaceFrame frame, SyriFen.YA3.Interop.IOleInPlaceUIWindow doc)
		{
			return 0;
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.HideUI()
		{
			return 0;
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.UpdateUI()
		{
			return 0;
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.EnableModeless(bool fEnable)
		{
			return 0;
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.OnDocWindowActivate(bool fActivate)
		{
			return 0;
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.OnFrameWindowActivate(bool fActivate)
		{
			return 0;
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.ResizeBorder(RECT rect, SyriFen.YA3.Interop.IOleInPlaceUIWindow doc, bool fFrameWindow)
		{
			return 0;
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.TranslateAccelerator(COMMSG msg, ref Guid group, int nCmdID)
		{
			if (msg.message != Constants.WM_KEYDOWN)
			{
				return 1;//S_FALSE
			}

			int keyCode = ((System.IntPtr)msg.wParam).ToInt32();

			// Clear off the extended keyboard bit.
			keyCode &= 0xFF;

			// Disallow TAB control navigation.
			if (keyCode == Constants.VK_TAB)
			{
				// In TranslateAccelerator, S_OK marks the key as already handled, so the browser
				// drops it. S_FALSE lets the browser process the key as usual.
				return 0; // S_OK means don't handle it at all.
			}

			// Allow the F1 key to display help.
			if (keyCode == Constants.VK_F1)
			{
				SyriFen.Framework.ActionListService serv = (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.ActionListService).FullName);
				// The help is shown through the registered action service. The cast fails if the
				// registry returns another type.
				serv.ExecuteAction("ShowHelp", this, new object[] { "Displwebwindow.html" });
				return 0;
			}

			// Block some CTRL shortcuts of the embedded browser.
			if (GetAsyncKeyState(Constants.VK_CONTROL) < 0)
			{
				switch (keyCode)
				{
                    case (int)System.Windows.Forms.Keys.N:
					case (int)System.Windows.Forms.Keys.P:
					case (int)System.Windows.Forms.Keys.A:
					case (int)System.Windows.Forms.Keys.F:
						// Swallowing CTRL+N, P, A and F blocks the browser's own new window,
						// print, select-all and find commands.
						return 0;
				}
			}

			return 1;//S_FALSE
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.GetOptionKeyPath(string[] pbstrKey, int dw)
		{
			return 0; // return null to use the default key
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.GetDropTarget(SyriFen.YA3.Interop.IOleDropTarget pDropTarget, out SyriFen.YA3.Interop.IOleDropTarget ppDropTarget)
		{
			ppDropTarget = null;
			return 0;
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.GetExternal(out object ppDispatch)
		{
			ppDispatch = null;
			return 0; // return null for the IDispatch
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.TranslateUrl(int dwTranslate, string strURLIn, out string pstrURLOut)
		{
			pstrURLOut = null; // no custom schemes
			return 0;
		}

		int SyriFen.YA3.Interop.IDocHostUIHandler.FilterDataObject(object pDO, out object ppDORet)
		{
			ppDORet = null;
			return 0;
		}

		#endregion

		#region IOleClientSite Members

		int SyriFen.YA3.Interop.IOleClientSite.SaveObject()
		{
			return 0;
		}

		int SyriFen.YA3.Interop.IOleClientSite.GetMoniker(int dwAssign, int dwWhichMoniker, out object ppmk)
		{
			ppmk = null;
			return 0;
		}

		int SyriFen.YA3.Interop.IOleClientSite.GetContainer(out SyriFen.YA3.Interop.IOleContainer ppContainer)
		{
			// The control asks for the container through the client site, and this object serves
			// as both.
			ppContainer = (SyriFen.YA3.Interop.IOleContainer)(this); // return IOleContainer implementation
			return 0;
		}

		int SyriFen.YA3.Interop.IOleClientSite.ShowObject()
		{
			return 0;
		}

		int SyriFen.YA3.Interop.IOleClientSite.OnShowWindow(int fShow)
		{
			return 0;
		}

		int SyriFen.YA3.Interop.IOleClientSite.RequestNewObjectLayout()
		{
			return 0;
		}

		#endregion

		private void menuItem_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			try
			{
				System.Windows.Forms.MenuItem item = (System.Windows.Forms.MenuItem)sender;

				using (StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat)
				{
					if (item.GetContextMenu().RightToLeft == System.Windows.Forms.RightToLeft.Yes)
					{
						format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
					}

					e.Graphics.DrawString(item.Text, e.Font, foreColorBrush, e.Bounds, format);
				}
			}
			catch (Exception ex)
			{
				SyriFen.Application.Log.LogException("WebBrowserPanel", ex);
				throw;
			}
		}

		private void menuItem_MeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			try
			{
				System.Windows.Forms.MenuItem item = (System.Windows.Forms.MenuItem)sender;
				if (item.Text.Length != 0)
				{
					e.ItemWidth = (int)e.Graphics.MeasureString(item.Text, this.Font).Width;
				}
				else
				{
					e.ItemWidth = 10;
				}

				// The "-" item is a separator, so it gets a thin 5-pixel row instead of a
				// text-height row.
				if (item.Text == "-")
				{
					e.ItemHeight = 5;
				}
				else
				{
					e.ItemHeight = this.Font.Height + 4;
				}
			}
			catch (Exception ex)
			{
				SyriFen.Application.Log.LogException("WebBrowserPanel", ex);
				throw;
			}
		}

		private void WebBrowserPanel_ForeColorChanged(object sender, EventArgs e)
		{
			try
			{
				this.foreColorBrush.Color = this.ForeColor;
			}
			catch (Exception ex)
			{
				SyriFen.Application.Log.LogException("WebBrowserPanel", ex);
				throw;
			}
		}
	}
}
