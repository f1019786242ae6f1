/*
 * A list row control that shows a meeting's name and access number in two ellipsis labels, each
 * taking half the width. Update stores the row data, refreshes the labels and background, and
 * invalidates the control, so OnPaint draws a dotted focus frame when the row is focused. The
 * background follows selection: the FlatArea colour when selected and the FlatControl colour
 * otherwise. It is re-applied whenever AppColors raises Changed. Mouse presses on the labels are
 * forwarded to the row's own OnMouseDown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using SyriFen.Controls;
using SyriFen.Controls.Library;

namespace SyriFen.YA3.QuickConference
{
	public class QCListRowItem : UserControl, SyriFen.Controls.ListViewControl.IRowControl
	{		
		private bool disposed;
		private SyriFen.Controls.ListViewControl.IRowData data;

		#region Controls
		private EllipsisLabel labelName;
		private EllipsisLabel labelNumber;
		#endregion
			
		private readonly System.ComponentModel.Container components = null;

		public QCListRowItem()
		{			
			// Double buffering with all painting in WM_PAINT avoids flicker, and ResizeRedraw
			// repaints the focus frame at the new size.
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);

			InitializeComponent();

			
			// Subscribing and then calling the handler once sets the starting background without
			// waiting for a colour change.
			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
			OnStockPaintObjectsChanged();
		}

		#region Overrides

		protected override void Dispose(bool disposing)
		{
			disposed = true;

			if(disposing)
			{
				if(components != null)
					components.Dispose();

				// Unsubscribing keeps AppColors.Changed from calling into this control after it is
				// disposed.
				AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
			}

			base.Dispose( disposing );
		}

		protected override void OnResize(System.EventArgs e)
		{
			// For a width of 418 this gives mid 209: the name label becomes 195 wide, and the
			// number label starts at 209 and is also 195 wide.
			int mid = this.Width / 2;
			labelName.Width = mid - 14;
			labelNumber.Left = mid; 
			labelNumber.Width = mid - 14;
			
			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			if(this.data != null && this.data.IsFocused)
				DrawFocusRectAroundRect(e.Graphics);

			base.OnPaint(e);
		}

		/// <summary>
		/// A press on the row or its labels hands focus to the list, as RowControlBase's rows do,
		/// so the arrow keys then reach the list's event monitor.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.Parent.Focus();
			base.OnMouseDown(e);
		}
		#endregion

		#region InitializeComponent()
		private void InitializeComponent()
		{
			this.labelName = new EllipsisLabel();
			this.labelNumber = new EllipsisLabel();
			this.SuspendLayout();
			this.labelName.Location = new System.Drawing.Point(7, 1);
			this.labelName.Name = "labelName";
			this.labelName.Size = new System.Drawing.Size(202, 16);
			this.labelName.TabIndex = 0;
			this.labelName.Text = "labelName";
			this.labelName.WordWrap = false;
			this.labelName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.labelNumber.Location = new System.Drawing.Point(209, 1);
			this.labelNumber.Name = "labelNumber";
			this.labelNumber.Size = new System.Drawing.Size(202, 16);
			this.labelNumber.TabIndex = 1;
			this.labelNumber.Text = "labelNumber";
			this.labelNumber.WordWrap = false;
			this.labelNumber.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnControlMouseDown);
			this.Controls.Add(this.labelNumber);
			this.Controls.Add(this.labelName);

			this.Name = "QCListRowItem";
			this.Size = new System.Drawing.Size(418, 18);
			this.ResumeLayout(false);
		}
		#endregion
		
		#region IRowControl Members

		public SyriFen.Controls.ListViewControl.IRowData Data
		{
			get{ return this.data; }
		}

		public System.Windows.Forms.Control Control
		{
			get{ return this; }
		}

		public void Update(SyriFen.Controls.ListViewControl.IRowData row)
		{
			this.data = row;
			RefreshDisplay();
			this.Invalidate();
		}
		#endregion	
			
		#region Helpers
		[System.Runtime.Remoting.Messaging.OneWay]
		private void OnStockPaintObjectsChanged()
		{
			// Uses the same selection rule as RefreshDisplay, so a colour-scheme change keeps the
			// selected highlight.
			if (this.data != null && this.data.IsSelected)
				this.BackColor = AppColors.FlatArea.Basis.Color;
			else
				this.BackColor = AppColors.FlatControl.Basis.Color;
		}

		private void DrawFocusRectAroundRect(Graphics g)
		{
			using (GraphicsPath path = new GraphicsPath())
			{
				// Shrinking the size by one pixel keeps the right and bottom pen lines inside the
				// client area.
				path.AddRectangle(new Rectangle(new Point(0,0),new Size(this.Width -1, this.Height -1)));

				g.DrawPath(AppColors.FlatControl.Focus.DottedPen, path);
			}
		}
		private void OnControlMouseDown(object sender, MouseEventArgs e)
		{
			// Presses are ignored when there is no row data or after disposal. Otherwise they are
			// handled as if they landed on the row itself.
			if (this.data == null || this.disposed == true) return;
			this.OnMouseDown(e);
		}
		#endregion	
		
		#region do work
		private void RefreshDisplay()
		{			
			// Missing data, or data that is not a QCMeeting, blanks both labels and shows the
			// unselected colour.
			if (this.data == null || this.data.Data == null || !(this.data.Data is QCMeeting))
			{
				this.labelName.Text = this.labelNumber.Text = string.Empty;
				
				this.BackColor = AppColors.FlatControl.Basis.Color;
				return;
			}			

			QCMeeting call = this.data.Data as QCMeeting;
			if (call != null)
			{
				this.labelName.Text = call.Name;
				this.labelNumber.Text = call.AccessNumber;				
			}
			
			if(this.data.IsSelected)
				this.BackColor = AppColors.FlatArea.Basis.Color;
			else
				this.BackColor = AppColors.FlatControl.Basis.Color;		
		}
		#endregion
	}
}
