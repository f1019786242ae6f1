/*
 * Shows one row of the ringtone list: a label with the ringtone's file name and play and stop
 * buttons docked on the right. Update binds the row to the RingtoneListData in the list's row
 * data, or blanks it when there is none. Label clicks and mouse events are passed on as the row's
 * own events. Play and stop drive the output device of the sound service from SoundFactory.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using RingtoneType = SyriFen.Framework.Ringtone.RingtoneType;

namespace SyriFen.YA3.ConfigurationWindow
{
	using SyriFen.Controls;
	using SyriFen.Controls.ListViewControl;
	using SyriFen.Controls.Library;

	using SyriFen.ElderixSoftphone;

	//<summary>
	//The ListView row item used by the Ringtones list
	//</summary>
	public class RingtoneRowItem : RowControlBase
	{
		private ImageButton stopButton;
		private EllipsisLabel ringtoneLabel;
		private Font italicFont;
		private ImageButton playButton;
		private Font normalFont;
		
		/// <summary>
		/// Typed view of the base rowData, which reads null when the stored data is not a
		/// RingtoneListData.
		/// </summary>
		private RingtoneListData data
		{
			get{ return rowData as RingtoneListData; }
			set{ rowData = value; }
		}

		//<summary>
		//Constructor
		//</summary>
		public RingtoneRowItem()
		{
			InitializeComponent();
			this.stopButton.Color = AppColors.FlatControl;
			this.playButton.Color = AppColors.FlatControl;
		}

		#region Control Layout
		//<summary>
		//Initialize the component -- called from Constructor
		//</summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( RingtoneRowItem ) );
			this.ringtoneLabel = new EllipsisLabel();
			this.stopButton = new ImageButton();
			this.playButton = new ImageButton();
			this.SuspendLayout();
			//
			// ringtoneLabel
			//
			this.ringtoneLabel.Anchor = ( ( AnchorStyles )( ( ( AnchorStyles.Top | AnchorStyles.Left ) | AnchorStyles.Right ) ) );
			this.ringtoneLabel.Location = new Point( 2, 2 );
			this.ringtoneLabel.Name = "ringtoneLabel";
			this.ringtoneLabel.Size = new System.Drawing.Size( 319, 14 );
			this.ringtoneLabel.TabIndex = 0;
			this.ringtoneLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.ringtoneLabel.WordWrap = false;
			this.ringtoneLabel.Click += new System.EventHandler( this.OnItemClick );
			this.ringtoneLabel.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnItemMouseDown );
			this.ringtoneLabel.MouseUp += new System.Windows.Forms.MouseEventHandler( this.OnItemMouseUp );
			//
			// stopButton
			//
			this.stopButton.AutoSize = true;
			this.stopButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.stopButton.Dimmed = false;
			this.stopButton.DimmedImage = ( ( Image )( resources.GetObject( "stopButton.DimmedImage" ) ) );
			this.stopButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.stopButton.Image = ( ( Image )( resources.GetObject( "stopButton.Image" ) ) );
			this.stopButton.Location = new Point( 340, 1 );
			this.stopButton.Margin = new System.Windows.Forms.Padding( 0 );
			this.stopButton.Name = "stopButton";
			this.stopButton.PressedImage = ( ( Image )( resources.GetObject( "stopButton.PressedImage" ) ) );
			this.stopButton.TabIndex = 2;
			this.stopButton.Click += new System.EventHandler( this.OnStopButtonClick );
			//
			// playButton
			//
			this.playButton.AutoSize = true;
			this.playButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
			this.playButton.Dimmed = false;
			this.playButton.DimmedImage = ( ( Image )( resources.GetObject( "playButton.DimmedImage" ) ) );
			this.playButton.Dock = System.Windows.Forms.DockStyle.Right;
			this.playButton.Image = ( ( Image )( resources.GetObject( "playButton.Image" ) ) );
			this.playButton.Location = new Point( 324, 1 );
			this.playButton.Margin = new System.Windows.Forms.Padding( 0 );
			this.playButton.Name = "playButton";
			this.playButton.PressedImage = ( ( Image )( resources.GetObject( "playButton.PressedImage" ) ) );
			this.playButton.TabIndex = 3;
			this.playButton.Click += new System.EventHandler( this.OnPlayButtonClick );
			//
			// RingtoneRowItem
			//
			this.AutoScaleDimensions = new SizeF( 6.0F, 13.0F );
			this.Controls.Add( this.playButton );
			this.Controls.Add( this.stopButton );
			this.Controls.Add( this.ringtoneLabel );
			this.Name = "RingtoneRowItem";
			this.Padding = new System.Windows.Forms.Padding( 1 );
			this.Size = new System.Drawing.Size( 363, 18 );
			this.ResumeLayout( false );
			this.PerformLayout();
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint( e );
			// Keeps the label's background the same as whatever color the row was given.
			this.ringtoneLabel.BackColor = this.BackColor;
		}

		#endregion

		#region Item Clicks and data updating
		private void OnItemClick( object sender, EventArgs e )
		{
			OnClick( e );
		}

		private void OnItemMouseDown( object sender, MouseEventArgs e )
		{
			// Mouse-down is raised only for a bound row; click and mouse-up are passed on
			// regardless.
			if( data != null ) {
				OnMouseDown( e );
			}
		}

		private void OnItemMouseUp( object sender, MouseEventArgs e )
		{
			OnMouseUp( e );
		}

		#endregion

		#region Fonts & Colors

		private Font ItalicFont
		{
			get {
				if( italicFont == null ) {
					// Saves the label's current font as the normal one before italics are applied.
					// Later NormalFont calls then return the original style even if the italic
					// font was built first.
					normalFont = ringtoneLabel.Font;
					italicFont = new Font( ringtoneLabel.Font, FontStyle.Italic );
				}
				return italicFont;
			}
		}

		private Font NormalFont
		{
			get {
				if( normalFont == null ) {
					normalFont = this.ringtoneLabel.Font;
				}
				return normalFont;
			}
		}

		#endregion

		#region Clicks
		public override void Update( IRowData row )
		{
			if( row != null && row.Data != null ) {
				data = row.Data as RingtoneListData;
				this.ringtoneLabel.Text = data.Ringtone.FileName;
				SyriFen.Controls.ToolTips.SetToolTip( this.ringtoneLabel, this.ringtoneLabel.Text );
				this.ringtoneLabel.Enabled = true;
				this.playButton.Visible = true;
				this.stopButton.Visible = true;
				// System and default ringtones are shown in italics, and only custom ones use the
				// normal font.
				if( data.Ringtone.Type != RingtoneType.Custom ) {
					this.ringtoneLabel.Font = this.ItalicFont;
				}
				else {
					this.ringtoneLabel.Font = this.NormalFont;
				}
			}
			else {
				// With no row or no data, the label is emptied and disabled and both buttons are
				// hidden.
				data = null;
				this.ringtoneLabel.Text = String.Empty;
				this.ringtoneLabel.Enabled = false;
				this.playButton.Visible = false;
				this.stopButton.Visible = false;
			}
			Invalidate();
		}

		private void OnPlayButtonClick( object sender, EventArgs e )
		{
			// Raises the row's click first, so pressing play also selects the row.
			OnClick( e );
			ISound soundService = SoundFactory.SoundInstance;
			// Stops whatever is playing first so previews never overlap. Playback then starts only
			// for a bound row that has a ringtone.
			if ( soundService != null ) {
				soundService.WaveStopPlayingSound( SoundDevice.Output );
			}
			if ( soundService != null && data != null && data.Ringtone != null ) {
				soundService.WavePlaySound( SoundDevice.Output, data.Ringtone.FilePath, false );
			}
		}

		private void OnStopButtonClick( object sender, EventArgs e )
		{
			ISound soundService = SoundFactory.SoundInstance;
			if ( soundService != null ) {
				soundService.WaveStopPlayingSound( SoundDevice.Output );
			}
		}
		#endregion
	}
}
