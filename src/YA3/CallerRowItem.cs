/*
 * A list row control shows a caller's name, phone type and phone number in three ellipsis labels.
 * Update copies those values from a CallerListData row, or blanks them for a null row, then passes
 * the row on to the base class. Clicks and mouse events on any label reach the row's own handlers.
 * Entering a label shows its text as a tooltip.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;

namespace SyriFen.YA3
{
	public class CallerRowItem : RowControlBase
	{
		private EllipsisLabel nameLabel;
		private EllipsisLabel phoneTypeLabel;
		private EllipsisLabel phoneNumberLabel;

		#region Accessors
		/// <summary>
		/// Reads as null when rowData holds another type.
		/// </summary>
		private CallerListData data
		{
			get
			{
				return rowData as CallerListData;
			}
			set
			{
				rowData = value;
			}
		}
		#endregion

		#region Constructor
		public CallerRowItem() : base()
		{
			InitializeComponent();
		}

		#endregion

		#region Overrides
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region SyriFen Generated Code
		/// <summary>
		/// The row is 312 by 18 pixels. The name label starts at x=1 and is anchored left and
		/// right, so it takes up any change in width. The type label (x=87) and number label
		/// (x=195) are anchored right, so they keep their distance from the right edge.
		/// </summary>
		private void InitializeComponent()
		{
			this.phoneNumberLabel = new SyriFen.Controls.EllipsisLabel();
			this.phoneTypeLabel = new SyriFen.Controls.EllipsisLabel();
			this.nameLabel = new SyriFen.Controls.EllipsisLabel();
			this.SuspendLayout();
			//
			// phoneNumberLabel
			//
			this.phoneNumberLabel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.phoneNumberLabel.Location = new System.Drawing.Point(195, 1);
			this.phoneNumberLabel.Name = "phoneNumberLabel";
			this.phoneNumberLabel.Size = new System.Drawing.Size(114, 15);
			this.phoneNumberLabel.TabIndex = 2;
			this.phoneNumberLabel.Text = "Number";
			this.phoneNumberLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.phoneNumberLabel.WordWrap = false;
			this.phoneNumberLabel.DoubleClick += new System.EventHandler( this.OnDoubleClick );
			this.phoneNumberLabel.Click += new System.EventHandler( this.OnClick );
			this.phoneNumberLabel.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnMouseDown );
			this.phoneNumberLabel.MouseMove += new System.Windows.Forms.MouseEventHandler( this.OnMouseMove );
			this.phoneNumberLabel.MouseEnter += new System.EventHandler( this.OnMouseEnter );
			this.phoneNumberLabel.MouseUp += new System.Windows.Forms.MouseEventHandler( this.OnMouseUp );
			//
			// phoneTypeLabel
			//
			this.phoneTypeLabel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.phoneTypeLabel.Location = new System.Drawing.Point(87, 1);
			this.phoneTypeLabel.Name = "phoneTypeLabel";
			this.phoneTypeLabel.Size = new System.Drawing.Size(102, 16);
			this.phoneTypeLabel.TabIndex = 1;
			this.phoneTypeLabel.Text = "Phone Type";
			this.phoneTypeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.phoneTypeLabel.WordWrap = false;
			this.phoneTypeLabel.DoubleClick += new System.EventHandler( this.OnDoubleClick );
			this.phoneTypeLabel.Click += new System.EventHandler( this.OnClick );
			this.phoneTypeLabel.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnMouseDown );
			this.phoneTypeLabel.MouseMove += new System.Windows.Forms.MouseEventHandler( this.OnMouseMove );
			this.phoneTypeLabel.MouseEnter += new System.EventHandler( this.OnMouseEnter );
			this.phoneTypeLabel.MouseUp += new System.Windows.Forms.MouseEventHandler( this.OnMouseUp );
			//
			// nameLabel
			//
			this.nameLabel.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)
				);
			this.nameLabel.Location = new System.Drawing.Point(1, 1);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(80, 16);
			this.nameLabel.TabIndex = 0;
			this.nameLabel.Text = "Name";
			this.nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.nameLabel.WordWrap = false;
			this.nameLabel.DoubleClick += new System.EventHandler( this.OnDoubleClick );
			this.nameLabel.Click += new System.EventHandler( this.OnClick );
			this.nameLabel.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnMouseDown );
			this.nameLabel.MouseMove += new System.Windows.Forms.MouseEventHandler( this.OnMouseMove );
			this.nameLabel.MouseEnter += new System.EventHandler( this.OnMouseEnter );
			this.nameLabel.MouseUp += new System.Windows.Forms.MouseEventHandler( this.OnMouseUp );
			//
			// CallerRowItem
			//
			this.Controls.Add(this.phoneNumberLabel);
			this.Controls.Add(this.phoneTypeLabel);
			this.Controls.Add(this.nameLabel);
			this.Name = "CallerRowItem";
			this.Size = new System.Drawing.Size(312, 18);
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Label events are raised again as the row's own, so list handlers see one control.
		/// </summary>
		private void OnClick( object sender, EventArgs e )
		{
			// The single-argument call resolves to the protected Control.OnClick overload, not
			// back to this two-argument handler, so it does not recurse.
			OnClick( e );
		}

		private void OnDoubleClick( object sender, EventArgs e )
		{
			OnDoubleClick( e );
		}

		private void OnMouseDown( object sender, MouseEventArgs e )
		{
			OnMouseDown( e );
		}

		private void OnMouseMove( object sender, MouseEventArgs e )
		{
			OnMouseMove( e );
		}

		private void OnMouseUp( object sender, MouseEventArgs e )
		{
			OnMouseUp( e );
		}

		private void OnMouseEnter( object sender, EventArgs e )
		{
			// The tooltip is set on every enter, so it shows the label's current text after Update
			// changes it.
			EllipsisLabel label = sender as EllipsisLabel;
			if( label != null )
				ToolTips.SetToolTip( label, label.Text );
			OnMouseEnter( e );
		}
		#endregion

		#region Overrides
		/// <summary>
		/// A null row clears the data and all three labels; any other row must be a CallerListData.
		/// Labels are filled before base.Update runs.
		/// </summary>
		public override void Update( IRowData row )
		{
			if( row != null )
			{
				data = row as CallerListData;
				// Caller must be non-null on any row passed in.
				this.nameLabel.Text = data.Caller.CallerName;
				this.phoneTypeLabel.Text = data.Caller.PhoneLabel;
				this.phoneNumberLabel.Text = data.Caller.PhoneNumber;
			}
			else
			{
				data = null;
				this.nameLabel.Text = "";
				this.phoneTypeLabel.Text = "";
				this.phoneNumberLabel.Text = "";
			}
			// The base class receives the original row, including null.
			base.Update( row );
		}
		#endregion
	}
}
