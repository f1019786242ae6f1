/*
 * Displays one dashboard item as a list row, with its label in bold and a description from
 * DashboardService beside it. Update fills or clears both labels from row data, and clicks and
 * mouse presses on either label are raised as the row's own events.
 */
using System;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.YA3.Services.DashboardService;

namespace SyriFen.YA3.Shutters.DashboardShutter{
	public class DashboardItemRowItem : RowControlBase {
		private SyriFen.Controls.EllipsisLabel nameLabel;
		private SyriFen.Controls.EllipsisLabel descriptionLabel;

		/// <summary>
		/// Reads as null whenever rowData holds anything other than a DashboardItemListData.
		/// </summary>
		private DashboardItemListData data { get { return rowData as DashboardItemListData; } set { rowData = value; } }

		public DashboardItemRowItem() {
			InitializeComponent();
		}
		private void InitializeComponent() {
			nameLabel = new SyriFen.Controls.EllipsisLabel();
			descriptionLabel = new SyriFen.Controls.EllipsisLabel();
			SuspendLayout();
			// 
			// nameLabel
			// 
			nameLabel.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			nameLabel.Location = new System.Drawing.Point(2, 2);
			nameLabel.Name = "nameLabel";
			nameLabel.Size = new System.Drawing.Size(159, 14);
			nameLabel.TabIndex = 0;
			nameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			nameLabel.WordWrap = false;
			nameLabel.Click += new System.EventHandler(this.OnItemClick);
			nameLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseDown);
			nameLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseUp);
			// 
			// descriptionLabel
			// 
			descriptionLabel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			descriptionLabel.Location = new System.Drawing.Point(167, 1);
			descriptionLabel.Name = "descriptionLabel";
			descriptionLabel.Size = new System.Drawing.Size(196, 16);
			descriptionLabel.TabIndex = 1;
			descriptionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			descriptionLabel.WordWrap = false;
			descriptionLabel.Click += new System.EventHandler(this.OnItemClick);
			descriptionLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseDown);
			descriptionLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseUp);
			// 
			// DashboardItemRowItem
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			Controls.Add(descriptionLabel);
			Controls.Add(nameLabel);
			Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			Name = "DashboardItemRowItem";
			Padding = new System.Windows.Forms.Padding(1);
			Size = new System.Drawing.Size(363, 18);
			ResumeLayout(false);
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			// Keeps nameLabel's background matching the row's BackColor on every repaint.
			nameLabel.BackColor = this.BackColor;
		}

		private void OnItemClick(object sender, EventArgs e) {
			this.OnClick(e);
		}

		private void OnItemMouseDown(object sender, MouseEventArgs e) {
			// Only mouse-down depends on bound data, while click and mouse-up are always
			// forwarded.
			if (data != null) {
				this.OnMouseDown(e);
			}
		}

		private void OnItemMouseUp(object sender, MouseEventArgs e) {
			this.OnMouseUp(e);
		}


		public override void Update(IRowData row) {
			if (row != null && row.Data != null) {
				data = row.Data as DashboardItemListData;
				nameLabel.Text = data.Label;
				SyriFen.Controls.ToolTips.SetToolTip(nameLabel, nameLabel.Text);
				nameLabel.Enabled = true;
				descriptionLabel.Text = DashboardService.Instance.BuildItemDescription(data.DashboardItem);
				SyriFen.Controls.ToolTips.SetToolTip(descriptionLabel, descriptionLabel.Text);
				descriptionLabel.Enabled = true;
			} else {
				// Clearing data here also makes later mouse-downs on the labels stop reaching the
				// row.
				data = null;
				nameLabel.Text = String.Empty;
				nameLabel.Enabled = false;
				descriptionLabel.Text = String.Empty;
				descriptionLabel.Enabled = false;
			}
			// Repainting also runs OnPaint, which brings nameLabel's background back in line with
			// the row.
			Invalidate();
		}
	}
}
