/*
 * Shows one list row with a file icon, a truncating file label, a score and a date inside a panel.
 * The constructor builds the child controls, resizes the date column for the current short date
 * format and recolors the score image. Update fills the row from a KMInformationListData, or
 * clears and hides every child when the data is null or of another type.
 */
using System;
using System.Drawing;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.ListViewControl;

namespace SyriFen.KMUserInterface.KMWindow
{
	public class KMInformationListItem : RowControlBase
	{
		private System.Windows.Forms.PictureBox pictureIcon;
		private EllipsisLabel ellipsisLabelFile;
		private System.Windows.Forms.Label labelScore;
		private System.Windows.Forms.Label labelDate;
		/// <summary>
		/// Shared by all rows and built from the first font passed in, so later calls with a
		/// different font still get that first italic.
		/// </summary>
		private static Font italic_font;
		private SyriFen.Controls.MirrorablePanel mirroredPanel;
		private readonly Font saved_font;

		static Font GetItalicFont(Font f)
		{
			if(italic_font == null)
			{
				italic_font = new Font(f, FontStyle.Italic);
			}
			return italic_font;
		}

		/// <summary>
		/// The gap n between a sample date and the placeholder text moves width from the file label
		/// to the date label. For example, if they measure 60 and 50, n is 10: the file label
		/// shrinks by 10, the score and date labels move left by 10, and the date label widens by
		/// 10.
		/// </summary>
		void Fit_DateLabel()
		{
			Graphics g = labelDate.CreateGraphics();
			DateTime dt = new DateTime(2004, 12, 31);
			SizeF sz = g.MeasureString(dt.ToShortDateString(), labelDate.Font);
			SizeF th = g.MeasureString(labelDate.Text, labelDate.Font);
			g.Dispose();

			int n = (int)(sz.Width - th.Width);
			Size sf = ellipsisLabelFile.Size;
			sf.Width -= n;
			ellipsisLabelFile.Size = sf;

			Point pt = labelScore.Location;
			pt.X -= n;
			labelScore.Location = pt;

			pt = labelDate.Location;
			pt.X -= n;
			labelDate.Location = pt;

			sf = labelDate.Size;
			sf.Width += n;
			labelDate.Size = sf;
		}

		public KMInformationListItem()
		{
			InitializeComponent();
			// Runs after InitializeComponent because it resizes the controls created there.
			Fit_DateLabel();
			// Keeps the regular font before Update can swap in italic, so later rows can return to
			// it.
			saved_font = labelScore.Font;
			OnStockPaintObjectsChanged();
		}

		private KMInformationListData data
		{
			get { return rowData as KMInformationListData; }
			set { rowData = value; }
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
				if(pictureIcon != null)
				{
					pictureIcon.Image = null;
					pictureIcon = null;
				}
			}
			base.Dispose( disposing );
		}

		#region Designer

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(KMInformationListItem));
			this.pictureIcon = new System.Windows.Forms.PictureBox();
			this.ellipsisLabelFile = new SyriFen.Controls.EllipsisLabel();
			this.labelScore = new System.Windows.Forms.Label();
			this.labelDate = new System.Windows.Forms.Label();
			this.mirroredPanel = new SyriFen.Controls.MirrorablePanel();
			((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).BeginInit();
			this.mirroredPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureIcon
			// 
			this.pictureIcon.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left;
			this.pictureIcon.Location = new System.Drawing.Point(4, 1);
			this.pictureIcon.Name = "pictureIcon";
			this.pictureIcon.Size = new System.Drawing.Size(16, 16);
			this.pictureIcon.TabIndex = 0;
			this.pictureIcon.TabStop = false;
			this.pictureIcon.DoubleClick += new System.EventHandler(this.OnLabelDoubleClick);
			this.pictureIcon.Click += new System.EventHandler(this.OnLabelClick);
			this.pictureIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseDown);
			this.pictureIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseMove);
			this.pictureIcon.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseUp);
			// 
			// ellipsisLabelFile
			// 
			this.ellipsisLabelFile.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.ellipsisLabelFile.Location = new System.Drawing.Point(24, 1);
			this.ellipsisLabelFile.Name = "ellipsisLabelFile";
			this.ellipsisLabelFile.Size = new System.Drawing.Size(116, 18);
			this.ellipsisLabelFile.TabIndex = 1;
			this.ellipsisLabelFile.Text = "<file document's name>";
			this.ellipsisLabelFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.ellipsisLabelFile.WordWrap = false;
			this.ellipsisLabelFile.DoubleClick += new System.EventHandler(this.OnLabelDoubleClick);
			this.ellipsisLabelFile.Click += new System.EventHandler(this.OnLabelClick);
			this.ellipsisLabelFile.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseDown);
			this.ellipsisLabelFile.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseMove);
			this.ellipsisLabelFile.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseUp);
			// 
			// labelScore
			// 
			this.labelScore.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.labelScore.Image = ((System.Drawing.Image)(resources.GetObject("labelScore.Image")));
			this.labelScore.Location = new System.Drawing.Point(144, 1);
			this.labelScore.Name = "labelScore";
			this.labelScore.Size = new System.Drawing.Size(36, 18);
			this.labelScore.TabIndex = 2;
			this.labelScore.Text = "100%";
			this.labelScore.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.labelScore.DoubleClick += new System.EventHandler(this.OnLabelDoubleClick);
			this.labelScore.Click += new System.EventHandler(this.OnLabelClick);
			this.labelScore.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseDown);
			this.labelScore.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseMove);
			this.labelScore.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseUp);
			// 
			// labelDate
			// 
			this.labelDate.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.labelDate.Location = new System.Drawing.Point(184, 1);
			this.labelDate.Name = "labelDate";
			this.labelDate.Size = new System.Drawing.Size(68, 18);
			this.labelDate.TabIndex = 3;
			this.labelDate.Text = "05/16/04";
			this.labelDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelDate.DoubleClick += new System.EventHandler(this.OnLabelDoubleClick);
			this.labelDate.Click += new System.EventHandler(this.OnLabelClick);
			this.labelDate.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseDown);
			this.labelDate.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseMove);
			this.labelDate.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnLabelMouseUp);
			// 
			// mirroredPanel
			// 
			this.mirroredPanel.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.mirroredPanel.Controls.Add(this.labelDate);
			this.mirroredPanel.Controls.Add(this.labelScore);
			this.mirroredPanel.Controls.Add(this.ellipsisLabelFile);
			this.mirroredPanel.Controls.Add(this.pictureIcon);
			this.mirroredPanel.Location = new System.Drawing.Point(0, 0);
			this.mirroredPanel.Name = "mirroredPanel";
			this.mirroredPanel.Size = new System.Drawing.Size(254, 20);
			this.mirroredPanel.TabIndex = 4;
			// 
			// KMInformationListItem
			// 
			this.Controls.Add(this.mirroredPanel);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "KMInformationListItem";
			this.Size = new System.Drawing.Size(254, 20);
			((System.ComponentModel.ISupportInitialize)(this.pictureIcon)).EndInit();
			this.mirroredPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		[System.Runtime.Remoting.Messaging.OneWay]
		protected override void OnStockPaintObjectsChanged()
		{
			base.OnStockPaintObjectsChanged ();
			labelScore.Image = AppColors.FlatControl.ReplaceColor(labelScore.Image, AppColors.FlatControl.Text.Color);
			labelScore.ForeColor = labelDate.ForeColor = AppColors.FlatControl.Text.Color;
			Refresh();
		}

		#endregion

		public override void Update(IRowData row)
		{
			data = row as KMInformationListData;
			if(data != null)
			{
				// Italic marks a document that cannot be displayed, and all three labels share
				// that font.
				ellipsisLabelFile.Font = data.Association.Document.CanDisplay ? saved_font : GetItalicFont(saved_font);
				labelScore.Font = ellipsisLabelFile.Font;
				labelDate.Font = ellipsisLabelFile.Font;

				pictureIcon.Visible = true;
				pictureIcon.Image = data.FileIcon;

				ellipsisLabelFile.Text = data.Label;
				ellipsisLabelFile.Visible = true;

				// A forced association shows the resource image with no score text. Any other row
				// shows the score text with no image.
				if(data.IsForcedAssociation)
				{
					labelScore.Text = "";
					// Reloads the image because an earlier Update may have set it to null.
					System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(KMInformationListItem));
					labelScore.Image = labelScore.Image = AppColors.FlatControl.ReplaceColor((Image)(resources.GetObject("labelScore.Image")), AppColors.FlatControl.Text.Color);
				}
				else
				{
					labelScore.Text = data.FileScore;
					labelScore.Image = null;
				}
				labelScore.Visible = true;

				labelDate.Text = data.FileDate.ToShortDateString();
				labelDate.Visible = true;

				ToolTips.SetToolTip(ellipsisLabelFile, ellipsisLabelFile.Text);
			}
			else
			{
				// Clears every child so that no earlier row's values stay visible.
				pictureIcon.Image = null;
				pictureIcon.Visible = false;

				ellipsisLabelFile.Text = "";
				ellipsisLabelFile.Visible = false;

				labelScore.Text = "";
				labelScore.Image = null;
				labelScore.Visible = false;

				labelDate.Text = "";
				labelDate.Visible = false;

				ToolTips.SetToolTip(ellipsisLabelFile, null);
			}
			SetCorrectBackgroundColor();
			base.Update (row);
		}

		#region Event Forwarding

		/// <summary>
		/// Re-raises child clicks and mouse events on the row, so the list sees them whichever
		/// child was hit.
		/// </summary>
		private void OnLabelClick(object sender, EventArgs e)
		{
			this.OnClick (e);
		}

		private void OnLabelDoubleClick(object sender, EventArgs e)
		{
			this.OnDoubleClick (e);
		}

		private void OnLabelMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseDown (e);
		}

		private void OnLabelMouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseUp (e);
		}

		private void OnLabelMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseMove (e);
		}

		#endregion
	}
}
