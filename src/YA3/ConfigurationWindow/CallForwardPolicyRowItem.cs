/*
 * A list row that shows a call-forward policy's name in a label filling the row. The label's click
 * and mouse events are passed on as the row's own, so the list reacts as if the row was clicked.
 * Update loads the row data, then sets the text and tooltip, or clears and disables the label when
 * there is none.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls.ListViewControl;

namespace SyriFen.YA3.ConfigurationWindow
{
	public class CallForwardPolicyRowItem : SyriFen.Controls.ListViewControl.RowControlBase
	{
		#region Fields

		private Controls.EllipsisLabel policyLabel;

		#endregion

		#region Constructors

		public CallForwardPolicyRowItem() : base()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		private CallForwardPolicyListData data
		{
			get
			{
				return rowData as CallForwardPolicyListData;
			}
			set
			{
				rowData = value;
			}
		}

		#endregion

		#region Methods

		#region Initirializer

		private void InitializeComponent()
		{
			this.policyLabel = new SyriFen.Controls.EllipsisLabel();
			this.SuspendLayout();
			// 
			// policyLabel
			// 
			this.policyLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.policyLabel.Location = new System.Drawing.Point(1, 1);
			this.policyLabel.Name = "policyLabel";
			this.policyLabel.Size = new System.Drawing.Size(148, 14);
			this.policyLabel.TabIndex = 0;
			this.policyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.policyLabel.WordWrap = false;
			this.policyLabel.Click += new System.EventHandler(OnItemClick);
			this.policyLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseUp);
			this.policyLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnItemMouseDown);
			// 
			// CallForwardPolicyRowItem
			// 
			this.Controls.Add(this.policyLabel);
			this.DockPadding.All = 1;
			this.Name = "CallForwardPolicyRowItem";
			this.Size = new System.Drawing.Size(150, 16);
			this.ResumeLayout(false);
		}

		#endregion

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The label covers the row, so on every paint it takes the row's back color, such as a
			// selection highlight.
			policyLabel.BackColor = BackColor;
		}

		#region Events

		private void OnItemClick(object sender, EventArgs e)
		{
			OnClick(e);
		}

		private void OnItemMouseDown(object sender, MouseEventArgs e)
		{
			// Mouse-down is passed on only when the row holds data, so an empty row raises no
			// MouseDown.
			if (data != null)
			{
				OnMouseDown(e);
			}
		}

		private void OnItemMouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(e);
		}

		#endregion

		#region Overrides

		public override void Update(IRowData row)
		{
			if (row != null && row.Data != null)
			{
				data = row.Data as CallForwardPolicyListData;
				policyLabel.Text = data.policy.Name;
				SyriFen.Controls.ToolTips.SetToolTip(policyLabel, policyLabel.Text);
				policyLabel.Enabled = true;	
			}
			else
			{
				data = null;
				policyLabel.Text = String.Empty;
				policyLabel.Enabled = false;
			}
			// Repaints the row so OnPaint brings the label's background back in line with the row.
			Invalidate();
		}
		#endregion

		#endregion
	}
}
