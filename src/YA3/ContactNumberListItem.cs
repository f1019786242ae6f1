/*
 * Draws one row of the number chooser, with the phone label in the left half and the number in the
 * right. When account codes exist, the number of the first code is appended to the number. A null
 * phone is replaced by an empty Phone.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SyriFen.Library;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Contacts;

namespace SyriFen.YA3
{
	public class ContactNumberListItem : ListRowItemBase
	{
		#region Members

		private IPhone phone;

		#endregion

		#region Controls

		private System.Windows.Forms.Panel panel;
		private SyriFen.Controls.EllipsisLabel label;
		private SyriFen.Controls.EllipsisLabel label2;

		#endregion

		#region Constructors

		public ContactNumberListItem(IPhone phone)
		{
			InitializeComponent();

			this.phone = phone ?? new SyriFen.Contacts.Phone();

			RefreshInfo();
		}

		#endregion

		#region Properties

		public IPhone Phone
		{
			get 
			{
				return phone;
			}
		}

		#endregion

		#region Methods
		private void RefreshInfo()
		{
			this.label.Text = phone.Label;

			if (phone.AccountCodes != null && phone.AccountCodes.Length > 0)
				this.label2.Text = phone.Number + phone.AccountCodes[0].Number;
			else
				this.label2.Text = phone.Number;

		}
		private void InitializeComponent()
		{
			this.panel = new System.Windows.Forms.Panel();
			this.label = new SyriFen.Controls.EllipsisLabel();
			this.label2 = new SyriFen.Controls.EllipsisLabel();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panel.Controls.Add(this.label2);
			this.panel.Controls.Add(this.label);
			this.panel.Location = new System.Drawing.Point(1, 1);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(285, 17);
			this.panel.TabIndex = 6;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(157, 2);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(115, 16);
			this.label2.TabIndex = 1;
			this.label2.Text = "";
			this.label2.DoubleClick += new System.EventHandler(this.OnDoubleClick);
			this.label2.Click += new System.EventHandler(this.OnClick);
			this.label2.MouseDown += new MouseEventHandler(this.OnMouseDown);
			this.label2.MouseUp += new MouseEventHandler(this.OnMouseUp);
			// 
			// label
			// 
			this.label.Location = new System.Drawing.Point(2, 2);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(150, 17);
			this.label.TabIndex = 0;
			this.label.Text = "";
			this.label.DoubleClick += new System.EventHandler(this.OnDoubleClick);
			this.label.Click += new System.EventHandler(this.OnClick);
			this.label.MouseDown += new MouseEventHandler(this.OnMouseDown);
			this.label.MouseUp += new MouseEventHandler(this.OnMouseUp);
			// 
			// ContactNumberListItem
			// 
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(175)), ((System.Byte)(135)));
			this.Controls.Add(this.panel);
			this.Name = "ContactNumberListItem";
			this.Size = new System.Drawing.Size(288, 19);
			this.panel.ResumeLayout(false);
			this.Resize += new System.EventHandler(this.OnResize);
			this.ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Splits the panel in half, the odd pixel going to the number: a 285-wide panel gives 142
		/// and 143.
		/// </summary>
		private void OnResize (object sender, EventArgs e)
		{
			this.label.Left = 0;
			this.label.Width = this.panel.Width / 2;

			this.label2.Left = this.label.Right;
			this.label2.Width = this.panel.Width - this.label.Width;
		}

		/// <summary>
		/// Copies the row colour into the labels so a selection colour covers the whole row.
		/// </summary>
		protected override void OnBackColorChanged (EventArgs e)
		{
			this.label.BackColor = this.BackColor;
			this.label2.BackColor = this.BackColor;
			base.OnBackColorChanged (e);
		}
	}
}
