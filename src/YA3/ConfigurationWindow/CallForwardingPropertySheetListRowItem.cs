/*
 * A list row showing one text label that fills the row. The label's click, double-click and mouse
 * events go to the row's own handlers, and Text reads and writes the label.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriFen.YA3.ConfigurationWindow
{
	public class CallForwardingPropertySheetListRowItem : SyriFen.Controls.ListRowItemBase
	{
		#region Fields

		private SyriFen.Controls.EllipsisLabel label;

		#endregion

		#region Constructors

		public CallForwardingPropertySheetListRowItem() : base()
		{
			InitializeComponent();
		}

		public CallForwardingPropertySheetListRowItem(string text) : this()
		{
			label.Text = text;
		}

		#endregion

		#region Properties

		public string Text
		{
			get
			{
				return label.Text;
			}
			set
			{
				label.Text = value;
			}
		}

		#endregion

		#region Methods

		protected override void Dispose(bool disposing)
		{
			// The field is set to null after disposing, so a second Dispose call skips the label.
			if (disposing && label != null)
			{
				label.Dispose();
				label = null;
			}
			base.Dispose(disposing);
		}

		#region Initializer

		private void InitializeComponent()
		{
			this.label = new SyriFen.Controls.EllipsisLabel();
			this.SuspendLayout();
			// 
			// label
			// 
			this.label.BackColor = System.Drawing.Color.Transparent;
			this.label.Dock = System.Windows.Forms.DockStyle.Fill;
			this.label.Location = new System.Drawing.Point(0, 0);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(100, 18);
			this.label.TabIndex = 0;
			this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.label.Click += new System.EventHandler(OnClick);
			this.label.MouseUp += new System.Windows.Forms.MouseEventHandler(OnMouseUp);
			this.label.DoubleClick += new System.EventHandler(OnDoubleClick);
			this.label.MouseDown += new System.Windows.Forms.MouseEventHandler(OnMouseDown);
			// 
			// CallForwardingListRowItem
			// 
			this.Controls.Add(this.label);
			this.Name = "CallForwardingListRowItem";
			this.Size = new System.Drawing.Size(100, 18);
			this.ResumeLayout(false);
		}

		#endregion

		#endregion
	}
}
