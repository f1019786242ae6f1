/*
 * Shows one conference as a row of a list view: three text labels (owner, topic, URL) plus four
 * right-hand icons for status, public access, password and video. The list calls Update with a row
 * object, which becomes the row's data, and RefreshDisplay copies that data into label texts, icon
 * states and tooltips. Tooltip texts live in static fields that LoadResourceStrings fills from the
 * resource manager each time a row is constructed. Clicks and mouse events on any child control
 * are passed to the row itself, but only while the row is not disposed and has conference data.
 */
namespace SyriFen.Collaboration
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	public class ConferenceRowControl : SyriFen.Controls.ListViewControl.RowControlBase
	{
		/// <summary>
		/// Set at the start of Dispose, so child-control events that arrive during or after
		/// disposal are not forwarded to the row.
		/// </summary>
		bool disposed;

		protected override void Dispose( bool disposing )
		{
			disposed = true;

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary>
		/// The labels sit left to right at x 7, 112 and 216, and urlLabel is anchored left and
		/// right so it absorbs changes in row width. The four 16-pixel icons are anchored right at
		/// x 399, 415, 431 and 447, for status, public, password and video.
		/// </summary>
		private SyriFen.Controls.EllipsisLabel ownerLabel;
		private SyriFen.Controls.EllipsisLabel topicLabel;
		private SyriFen.Controls.EllipsisLabel urlLabel;
		private SyriFen.Controls.IconControl videoIconControl;
		private SyriFen.Controls.IconControl passwordIconControl;
		private SyriFen.Controls.IconControl publicIconControl;
		private SyriFen.Controls.IconControl confStatusIconControl;
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ownerLabel = new SyriFen.Controls.EllipsisLabel();
			this.topicLabel = new SyriFen.Controls.EllipsisLabel();
			this.urlLabel = new SyriFen.Controls.EllipsisLabel();
			this.videoIconControl = new SyriFen.Controls.IconControl();
			this.passwordIconControl = new SyriFen.Controls.IconControl();
			this.publicIconControl = new SyriFen.Controls.IconControl();
			this.confStatusIconControl = new SyriFen.Controls.IconControl();
			this.SuspendLayout();
			// 
			// ownerLabel
			// 
			this.ownerLabel.Location = new System.Drawing.Point( 7, 2 );
			this.ownerLabel.Name = "ownerLabel";
			this.ownerLabel.Size = new System.Drawing.Size(97, 16);
			this.ownerLabel.TabIndex = 0;
			this.ownerLabel.Text = "owner";
			this.ownerLabel.WordWrap = false;
			this.ownerLabel.Click += new System.EventHandler(this.OnItemClick);
			this.ownerLabel.DoubleClick += new System.EventHandler(this.OnItemDoubleClick);
			this.ownerLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseDown);
			this.ownerLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseMove);
			this.ownerLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseUp);
			// 
			// topicLabel
			// 
			this.topicLabel.Location = new System.Drawing.Point(112, 2);
			this.topicLabel.Name = "topicLabel";
			this.topicLabel.Size = new System.Drawing.Size(97, 16);
			this.topicLabel.TabIndex = 1;
			this.topicLabel.Text = "topic";
			this.topicLabel.WordWrap = false;
			this.topicLabel.Click += new System.EventHandler(this.OnItemClick);
			this.topicLabel.DoubleClick += new System.EventHandler(this.OnItemDoubleClick);
			this.topicLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseDown);
			this.topicLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseMove);
			this.topicLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseUp);
			// 
			// urlLabel
			// 
			this.urlLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.urlLabel.Location = new System.Drawing.Point(216, 2);
			this.urlLabel.Name = "urlLabel";
			this.urlLabel.Size = new System.Drawing.Size(181, 16);
			this.urlLabel.TabIndex = 2;
			this.urlLabel.Text = "url";
			this.urlLabel.WordWrap = false;
			this.urlLabel.Click += new System.EventHandler(this.OnItemClick);
			this.urlLabel.DoubleClick += new System.EventHandler(this.OnItemDoubleClick);
			this.urlLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseDown);
			this.urlLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseMove);
			this.urlLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseUp);
			// 
			// videoIconControl
			// 
			this.videoIconControl.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.videoIconControl.Location = new System.Drawing.Point(447, 2);
			this.videoIconControl.Name = "videoIconControl";
			this.videoIconControl.OffImage = null;
			this.videoIconControl.On = false;
			this.videoIconControl.OnImage = null;
			this.videoIconControl.Size = new System.Drawing.Size(16, 16);
			this.videoIconControl.TabIndex = 3;
			this.videoIconControl.TabStop = false;
			this.videoIconControl.Text = "iconControl1";
			this.videoIconControl.Click += new System.EventHandler(this.OnItemClick);
			this.videoIconControl.DoubleClick += new System.EventHandler(this.OnItemDoubleClick);
			this.videoIconControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseDown);
			this.videoIconControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseMove);
			this.videoIconControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseUp);
			// 
			// passwordIconControl
			// 
			this.passwordIconControl.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.passwordIconControl.Location = new System.Drawing.Point(431, 2);
			this.passwordIconControl.Name = "passwordIconControl";
			this.passwordIconControl.OffImage = null;
			this.passwordIconControl.On = false;
			this.passwordIconControl.OnImage = null;
			this.passwordIconControl.Size = new System.Drawing.Size(16, 16);
			this.passwordIconControl.TabIndex = 5;
			this.passwordIconControl.TabStop = false;
			this.passwordIconControl.Text = "Password";
			this.passwordIconControl.Click += new System.EventHandler(this.OnItemClick);
			this.passwordIconControl.DoubleClick += new System.EventHandler(this.OnItemDoubleClick);
			this.passwordIconControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseDown);
			this.passwordIconControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseMove);
			this.passwordIconControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseUp);
			// 
			// publicIconControl
			// 
			this.publicIconControl.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.publicIconControl.Location = new System.Drawing.Point(415, 2);
			this.publicIconControl.Name = "publicIconControl";
			this.publicIconControl.OffImage = null;
			this.publicIconControl.On = false;
			this.publicIconControl.OnImage = null;
			this.publicIconControl.Size = new System.Drawing.Size(16, 16);
			this.publicIconControl.TabIndex = 6;
			this.publicIconControl.TabStop = false;
			this.publicIconControl.Text = "Public";
			this.publicIconControl.Click += new System.EventHandler(this.OnItemClick);
			this.publicIconControl.DoubleClick += new System.EventHandler(this.OnItemDoubleClick);
			this.publicIconControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseDown);
			this.publicIconControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseMove);
			this.publicIconControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseUp);
			// 
			// confStatusIconControl
			// 
			this.confStatusIconControl.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.confStatusIconControl.Location = new System.Drawing.Point(399, 2);
			this.confStatusIconControl.Name = "confStatusIconControl";
			this.confStatusIconControl.OffImage = null;
			this.confStatusIconControl.On = false;
			this.confStatusIconControl.OnImage = null;
			this.confStatusIconControl.Size = new System.Drawing.Size(16, 16);
			this.confStatusIconControl.TabIndex = 7;
			this.confStatusIconControl.TabStop = false;
			this.confStatusIconControl.Text = "Status";
			this.confStatusIconControl.Click += new System.EventHandler(this.OnItemClick);
			this.confStatusIconControl.DoubleClick += new System.EventHandler(this.OnItemDoubleClick);
			this.confStatusIconControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseDown);
			this.confStatusIconControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseMove);
			this.confStatusIconControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseUp);
			// 
			// ConferenceRowControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.confStatusIconControl);
			this.Controls.Add(this.publicIconControl);
			this.Controls.Add(this.passwordIconControl);
			this.Controls.Add(this.videoIconControl);
			this.Controls.Add(this.urlLabel);
			this.Controls.Add(this.topicLabel);
			this.Controls.Add(this.ownerLabel);
			this.Name = "ConferenceRowControl";
			this.Size = new System.Drawing.Size(464, 18);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Shared by every row; empty until LoadResourceStrings has run once in a constructor.
		/// </summary>
		private static string PublicIconTooltipOn;
		private static string PublicIconTooltipOff;
		private static string PasswordIconTooltipOn;
		private static string PasswordIconTooltipOff;
		private static string VideoIconTooltipOn;
		private static string VideoIconTooltipOff;
		private static string StatusIconTooltipStartsOn;
		private static string StatusIconTooltipOneUser;
		private static string StatusIconTooltipOnHold;
		private static string StatusIconTooltipOpen;

		/// <summary>
		/// Views the base class's rowData as a conference; reads null when rowData holds any other
		/// row type, and RefreshDisplay then shows a blank row.
		/// </summary>
		private ConferenceRowData data 
		{
			get
			{
				return rowData as ConferenceRowData;
			}
			set
			{
				rowData = value;
			}
		}

		public ConferenceRowControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// initialize fonts
			ownerLabel.Font = SyriFen.Controls.Library.AppFonts.TextFont;
			topicLabel.Font = SyriFen.Controls.Library.AppFonts.TextFont;
			urlLabel.Font = SyriFen.Controls.Library.AppFonts.TextFont;

			// Starts with the flat control base colour; Update then applies the row's
			// selection-dependent colour through SetCorrectBackgroundColor.
			this.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;

			// initialize icon images
			System.Reflection.Assembly a = System.Reflection.Assembly.GetExecutingAssembly();
			// Each icon gets only an on image, so RefreshDisplay sets each icon's On flag per
			// conference.
			this.confStatusIconControl.OffImage = null;
			this.confStatusIconControl.OnImage = SyriFen.Library.Gfx.LoadImage( a, "SyriFen.YA3.Resources.collab_ConfStatus.gif" );
			this.confStatusIconControl.On = true;
			this.publicIconControl.OffImage = null;
			this.publicIconControl.OnImage = SyriFen.Library.Gfx.LoadImage( a, "SyriFen.YA3.Resources.collab_Public.gif" );
			this.publicIconControl.On = true;
			this.passwordIconControl.OffImage = null;
			this.passwordIconControl.OnImage = SyriFen.Library.Gfx.LoadImage( a, "SyriFen.YA3.Resources.collab_PasswordProtected.gif" );
			this.passwordIconControl.On = true;
			this.videoIconControl.OffImage = null;
			this.videoIconControl.OnImage = SyriFen.Library.Gfx.LoadImage( a, "SyriFen.YA3.Resources.collab_VideoEnabled.gif" );
			this.videoIconControl.On = true;

			LoadResourceStrings();
		}

		// Must be called before the tooltips are rendered
		private static void LoadResourceStrings()
		{
			// All ten tooltip strings come from the application's resource manager by key, so a
			// language change takes effect the next time a row is constructed.
			System.Resources.ResourceManager rm = SyriFen.YA3.ResourceHelper.GetResourceManager();
			StatusIconTooltipStartsOn = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_ConfStatusIcon_Tooltip_StartsOn", rm );
			StatusIconTooltipOneUser = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_ConfStatusIcon_Tooltip_OneUser", rm );
			StatusIconTooltipOnHold = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_ConfStatusIcon_Tooltip_OnHold", rm );
			StatusIconTooltipOpen = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_ConfStatusIcon_Tooltip_Open", rm );
			PublicIconTooltipOn = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_IsPublicIcon_Tooltip_On", rm );
			PublicIconTooltipOff = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_IsPublicIcon_Tooltip_Off", rm );
			PasswordIconTooltipOn = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_IsPasswordProtectedIcon_Tooltip_On", rm );
			PasswordIconTooltipOff = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_IsPasswordProtectedIcon_Tooltip_Off", rm );
			VideoIconTooltipOn = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_IsVideoEnabledIcon_Tooltip_On", rm );
			VideoIconTooltipOff = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_IsVideoEnabledIcon_Tooltip_Off", rm );
		}

		public override void Update( SyriFen.Controls.ListViewControl.IRowData row )
		{
			// Stored first because RefreshDisplay reads it; a row that is not a ConferenceRowData
			// leaves data null.
			data = row as ConferenceRowData;

			this.SetCorrectBackgroundColor();

			RefreshDisplay();

			base.Update (row);
		}

		/// <summary>
		/// GUI Thread:  Updates the display within the row.
		/// </summary>
		private void RefreshDisplay()
		{
			if( data != null )
			{
				ownerLabel.Text = data.OwnerDisplayName;
				topicLabel.Text = data.Topic;
				urlLabel.Text = data.JoinCollabPublicURL;
				SyriFen.Controls.ToolTips.SetToolTip( urlLabel, data.JoinCollabURL );
				publicIconControl.On = data.IsPublic;
				// The password icon is on whenever the password string is non-empty, and the
				// password tooltip further down reads this flag back.
				passwordIconControl.On = data.Password.Length > 0;
				videoIconControl.On = data.IsVideoEnabled;
				SyriFen.Controls.ToolTips.SetToolTip( ownerLabel, ownerLabel.Text );
				SyriFen.Controls.ToolTips.SetToolTip( topicLabel, topicLabel.Text );

				// A scheduled conference whose start is still in the future shows its status icon
				// off, with a tooltip built from the "starts on" text, the long date and the long
				// time.
				if( data.IsScheduled && data.StartDateTime > DateTime.Now )
				{
					confStatusIconControl.On = false;
					SyriFen.Controls.ToolTips.SetToolTip( confStatusIconControl, String.Format( "{0} {1} {2}", StatusIconTooltipStartsOn, data.StartDateTime.ToLongDateString(), data.StartDateTime.ToLongTimeString() ) );
				}
				else
				{
					System.Resources.ResourceManager rm = SyriFen.YA3.ResourceHelper.GetResourceManager();
					// The user count follows the resource key after "%%", and LoadString puts it in
					// place of the string's "%{0}". For example, a count of 3 gives "3 users in the
					// conference".
					string plural = SyriFen.Library.LocalizationHelper.LoadString( "collab_ConferencesWindow_ConfStatusIcon_Tooltip_XUsers%%" + data.UserCount.ToString(), rm );
					// A count of exactly one uses the singular string loaded once at startup, and
					// every other count, zero included, uses the counted string.
					string users = data.UserCount == 1 ? StatusIconTooltipOneUser : plural;
					// Otherwise the status icon is on unless the conference is on hold, and its
					// tooltip reads "status - users", for example the open text, a dash, then the
					// singular text for one user.
					string status = data.IsOnHold ? StatusIconTooltipOnHold : StatusIconTooltipOpen;
					confStatusIconControl.On = data.IsOnHold == false;
					SyriFen.Controls.ToolTips.SetToolTip( confStatusIconControl, String.Format( "{0} - {1}", status, users ) );
				}
				SyriFen.Controls.ToolTips.SetToolTip( publicIconControl, data.IsPublic ? PublicIconTooltipOn : PublicIconTooltipOff );
				SyriFen.Controls.ToolTips.SetToolTip( passwordIconControl, passwordIconControl.On ? PasswordIconTooltipOn : PasswordIconTooltipOff );
				SyriFen.Controls.ToolTips.SetToolTip( videoIconControl, data.IsVideoEnabled ? VideoIconTooltipOn : VideoIconTooltipOff );
			}
			else
			{
				// With no conference data, the label texts and URL tooltip are cleared and all
				// four icons are turned off.
				ownerLabel.Text = string.Empty;
				topicLabel.Text = string.Empty;
				urlLabel.Text = string.Empty;
				SyriFen.Controls.ToolTips.SetToolTip( urlLabel, string.Empty );
				videoIconControl.On = false;
				passwordIconControl.On = false;
				publicIconControl.On = false;
				confStatusIconControl.On = false;
			}
		}

		/// <summary>
		/// GUI Thread: Handles stock paint object change. 
		/// </summary>
		[ System.Runtime.Remoting.Messaging.OneWay ]
		protected override void OnStockPaintObjectsChanged()
		{
			// The base class handles the changed paint objects first, then the row redraws its
			// contents from the current data.
			base.OnStockPaintObjectsChanged();
			RefreshDisplay();
		}

		/// <summary>
		/// Each child control raises this row's own click, so the list treats a click anywhere in
		/// the row as a click on the row.
		/// </summary>
		private void OnItemClick(object sender, EventArgs e)
		{		
			if( false == this.disposed )
			{
				if( null != data )
				{
					this.OnClick(e);
				}
			}
		}

		private void OnItemDoubleClick(object sender, EventArgs e)
		{		
			if( false == this.disposed )
			{
				if( null != data )
				{
					this.OnDoubleClick(e);
				}
			}
		}

		/// <summary>
		/// Same forwarding rule for mouse move, down and up, which lets the list handle drag and
		/// selection gestures that start on a child label or icon.
		/// </summary>
		private void OnItemMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( false == this.disposed )
			{
				if( null != data )
				{
					this.OnMouseMove(e);
				}
			}
		}

		private void OnItemMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( false == this.disposed )
			{
				if( null != data )
				{
					this.OnMouseDown(e);
				}
			}
		}

		private void OnItemMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if( false == this.disposed )
			{
				if( null != data )
				{
					this.OnMouseUp(e);
				}
			}
		}
	}
}
