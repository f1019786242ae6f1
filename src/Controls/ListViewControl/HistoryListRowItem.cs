using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SyriFen.Library;

using SyriFen.Controls.Library;
using SyriFen.Controls.ListViewControl;

using HistoryListRowData = SyriFen.YA3.Shutters.HistoryShutter.HistoryListRowData;

namespace SyriFen.Controls.ListViewControl
{
	/// <summary>
	/// Summary description for HistoryListRowItem.
	/// </summary>
	public class HistoryListRowItem : RowControlBase
	{
		#region Controls

		private EllipsisLabel eCallerLabel;
		private EllipsisLabel eDateLabel;
		private MirrorablePanel panel1;

		#endregion

		#region Private Data

		private bool disposed = false;
		private int oldPreferredWidth = 0;

		private System.Windows.Forms.ContextMenu menuHolder;
		#endregion

		#region Public Properties

		public string CallerText
		{
			get
			{
				if (disposed)
					return string.Empty;

				return eCallerLabel.Text;
			}
			set 
			{
				if (disposed)
					return;

				eCallerLabel.Text = value;
			}
		}

		public string DateText
		{
			get
			{
				if (disposed)
					return string.Empty;

				return eDateLabel.Text;
			}
			set 
			{
				if (disposed)
					return;

				// The caller label is resized only when the date text's preferred width changes.
				oldPreferredWidth = eDateLabel.PreferredWidth;
				eDateLabel.Text = value;

				if (eDateLabel.PreferredWidth != oldPreferredWidth)
					ResizeLabels();
			}
		}
		#endregion

		#region Construction/Destruction

		public HistoryListRowItem()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			eCallerLabel.Font = AppFonts.BoldTextFont;
			eDateLabel.Font = AppFonts.TextFont;
		}
		#endregion

		#region Protected Methods

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			drgevent.Effect = DragDropEffects.All;
			base.OnDragEnter (drgevent);
		}

		protected override void OnResize(System.EventArgs e)
		{
			ResizeLabels();
			base.OnResize(e);
		}

		protected override void Dispose( bool disposing )
		{			
			// The flag is set before disposing so that property setters and mouse handlers that
			// run late do nothing.
			disposed = true;
			if( disposing )
			{
				CleanUp(disposing);
			}
			base.Dispose( disposing );
		}
		
		protected override void OnPaintBackground(PaintEventArgs pevent) 
		{
			// Fixes the problem with scaling labels not rendering the background
			// correctly.  The defect number is 828.  Basically there is a bug in
			// Framework or GDI code for scaling labels and they get corrupted.
			// The rest of the Ys system seems to be fine...only scaling by Framework
			// and ourselves have experienced this defect.
			if (this.RightToLeft == RightToLeft.Yes) 
			{
				// In right-to-left layout the whole client area is filled first, with the clip
				// removed, and the saved clip is put back afterwards.
				Region saveClippingRegion = pevent.Graphics.Clip;
				pevent.Graphics.ResetClip();
				pevent.Graphics.FillRectangle (AppColors.FlatControl.Basis.SolidBrush, this.ClientRectangle);
				pevent.Graphics.Clip = saveClippingRegion;
			}			

			base.OnPaintBackground(pevent);
		}
		#endregion

		#region Private Methods

		private void ResizeLabels()
		{
			// The caller label takes whatever width the date label leaves, so long names are cut
			// off by the ellipsis label.
			this.eCallerLabel.Width = this.Width - this.eDateLabel.PreferredWidth;
		}

		private void CleanUp(bool disposing)
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
		}

		/// <summary>
		/// This method does the follows:<br></br>
		/// 1) Takes ownership of the row data<br></br>
		/// 2) Forces an repaint via a refresh 
		/// </summary> 
		private void SetData (HistoryListRowData theData)
		{
			data = theData;
			// Sets the menu again now that data exists, because the menu is only attached when the
			// row has data.
			ContextMenu = menuHolder;
			RefreshDisplay();
		}

		/// <summary>
		/// Forces a repaint after saving away all data
		/// </summary>
		private void RefreshDisplay()
		{
			if (data == null)
			{
				this.BackColor = AppColors.FlatControl.Basis.Color;
				CallerText = string.Empty;
				DateText = string.Empty;
			}
			else
			{
				if ( data.IsSelected )
					this.BackColor = AppColors.FlatArea.Basis.Color;
				else
					this.BackColor = AppColors.FlatControl.Basis.Color;

				CallerText = data.GetFormattedName();
				DateText = data.GetFormattedLocalDate();
			}
		}
		
		#endregion

		#region Properties

		private HistoryListRowData data
		{
			set
			{
				// The row data is stored in the base control's field. Reads return null when it is
				// not a history row.
				this.rowData = value;
			}
			get
			{
				return this.rowData as HistoryListRowData;
			}
		}

		#endregion
		
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.eCallerLabel = new SyriFen.Controls.EllipsisLabel();
			this.eDateLabel = new SyriFen.Controls.EllipsisLabel();
			this.panel1 = new SyriFen.Controls.MirrorablePanel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// eCallerLabel
			// 
			this.eCallerLabel.Location = new System.Drawing.Point(1, 1);
			this.eCallerLabel.Name = "eCallerLabel";
			this.eCallerLabel.Size = new System.Drawing.Size(112, 17);
			this.eCallerLabel.TabIndex = 2;
			this.eCallerLabel.Text = "";
			this.eCallerLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.eCallerLabel.WordWrap = false;
			this.eCallerLabel.DoubleClick += new System.EventHandler(this.CallerLabelDoubleClick);
			this.eCallerLabel.Click += new System.EventHandler(this.CallerLabelClick);
			this.eCallerLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.CallerLabelMouseDown);
			this.eCallerLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.CallerLabelMouseMove);
			this.eCallerLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.CallerLabelMouseUp);
			// 
			// eDateLabel
			// 
			this.eDateLabel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.eDateLabel.Location = new System.Drawing.Point(127, 1);
			this.eDateLabel.Name = "eDateLabel";
			this.eDateLabel.Size = new System.Drawing.Size(122, 17);
			this.eDateLabel.TabIndex = 3;
			this.eDateLabel.Text = "10x 12/28/2003 12:22p";
			this.eDateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.eDateLabel.WordWrap = false;
			this.eDateLabel.DoubleClick += new System.EventHandler(this.dateLabelDoubleClick);
			this.eDateLabel.Click += new System.EventHandler(this.dateLabelClick);
			this.eDateLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dateLabelMouseDown);
			this.eDateLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.dateLabelMouseMove);
			this.eDateLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dateLabelMouseUp);
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.Controls.Add(this.eCallerLabel);
			this.panel1.Controls.Add(this.eDateLabel);
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(250, 19);
			this.panel1.TabIndex = 4;
			// 
			// HistoryListRowItem
			// 
			this.Controls.Add(this.panel1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "HistoryListRowItem";
			this.Size = new System.Drawing.Size(250, 19);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Mouse/Keyboard Handlers

		/// <summary>
		/// A click occured in the first/last name section - simulate a click on the HistoryListRowControl
		/// </summary>
		private void CallerLabelClick(object sender, System.EventArgs e)
		{
			// Label events are passed on to the row, so a click anywhere in the row acts as a
			// click on the row itself.
			if (disposed)
				return;
			OnClick (e);
		}

		/// <summary>
		/// A double click occured in the first/last name section - simulate a double click on the HistoryListRowControl
		/// </summary>
		private void CallerLabelDoubleClick(object sender, System.EventArgs e)
		{
			if (disposed)
				return;
			OnDoubleClick (e);
		}	

		/// <summary>
		/// A mousedown occured in the first/last name section - simulate a mousedown on the HistoryListRowControl
		/// </summary>
		private void CallerLabelMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (disposed)
				return;
            OnMouseDown(e);
        }

        /// <summary>
        /// A mousemove occured in the first/last name section - simulate a mousemove on the HistoryListRowControl
        /// </summary>
        private void CallerLabelMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (disposed)
				return;
			OnMouseMove (e);
		}

		/// <summary>
		/// A mouseup occured in the first/last name section, simulate a mouseup event on the HistoryListRowControl
		/// </summary>
		private void CallerLabelMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (disposed)
				return;
			OnMouseUp (e);
		}

		/// <summary>
		/// A mousedown occured in the date time section, 
		/// simulate a mousedown on the HistoryListRowControl
		/// </summary>
		private void dateLabelMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (disposed)
				return;
            OnMouseDown(e);
        }

        /// <summary>
        /// A mousemove occured in the date time section, 
        /// simulate a mousemove on the HistoryListRowControl
        /// </summary>
        private void dateLabelMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (disposed)
				return;
			OnMouseMove (e);
		}

		/// <summary>
		/// A mouseup occured in the date time section, simulate a mouseup event on the HistoryListRowControl
		/// </summary>
		private void dateLabelMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (disposed)
				return;
			OnMouseUp (e);
		}

		/// <summary>
		/// A double click occured in the date time section - simulate a double click on the HistoryListRowControl
		/// </summary>
		private void dateLabelDoubleClick(object sender, System.EventArgs e)
		{
			if (disposed)
				return;
			OnDoubleClick (e);
		}

		/// <summary>
		/// A click occured in the date time section - simulate a click on the HistoryListRowControl
		/// </summary>
		private void dateLabelClick(object sender, System.EventArgs e)
		{
			if (disposed)
				return;
			OnClick (e);
		}		
	
		#endregion

		#region public overrides
        public override void Update(IRowData row)
		{
			// Rows that are not history rows leave the item empty.
			SetData (row as HistoryListRowData);
			base.Update (row);
		}

        public override System.Windows.Forms.ContextMenu ContextMenu
		{
			get
			{
				return base.ContextMenu;
			}
			set
			{
				// The menu is always kept, but it is shown only while the row has data. An empty
				// row gets no menu.
				menuHolder = value;

				if(data != null)
					base.ContextMenu = value;
				else
					base.ContextMenu = null;
			}
		}
		#endregion
	}
}
