using System;
using System.Drawing;
using System.Windows.Forms;

using SyriFen.Controls;

namespace SyriFen.YA3.Shutters.CommunicationsShutter
{
	/// <summary>
	/// One row of the communications shutter: the line's status icon, the line label and the
	/// party on the line. Clicking the icon, the label or the party raises its own event; a
	/// click elsewhere on the row selects the line for dialling. The dialling line shows its
	/// label in bold.
	/// </summary>
	public class CommunicationsListItem : ListRowItemBase
	{
		#region Events

		public event EventHandler IconClicked;
		public event EventHandler LineClicked;
		public event EventHandler PartyClicked;
		public event EventHandler LineSelected;

		#endregion

		#region Members

		private bool isDialingLine;

		#endregion

		#region Controls

		private System.Windows.Forms.PictureBox iconPictureBox;
		private SyriFen.Controls.EllipsisLabel lineLabel;
		private SyriFen.Controls.RichLabelControl partyLabel;

		#endregion

		#region Constructors

		public CommunicationsListItem()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		public Image Icon
		{
			get { return iconPictureBox.Image; }
			set { iconPictureBox.Image = value; }
		}

		public string Line
		{
			get { return lineLabel.Text; }
			set { lineLabel.Text = value; }
		}

		/// <summary>
		/// The party in rich text (\b marks bold); the label paints itself, so a new text is
		/// painted again.
		/// </summary>
		public string Party
		{
			get { return partyLabel.Text; }
			set
			{
				partyLabel.Text = value;
				partyLabel.Invalidate();
			}
		}

		public bool IsDialingLine
		{
			get { return isDialingLine; }
			set
			{
				if (isDialingLine == value)
					return;

				isDialingLine = value;
				lineLabel.Font = new Font(lineLabel.Font, value ? FontStyle.Bold : FontStyle.Regular);
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Shows or hides the row with its line (a line not in use has no row on view).
		/// </summary>
		public void Show(bool show)
		{
			this.Visible = show;
		}

		private void InitializeComponent()
		{
			this.iconPictureBox = new System.Windows.Forms.PictureBox();
			this.lineLabel = new SyriFen.Controls.EllipsisLabel();
			this.partyLabel = new SyriFen.Controls.RichLabelControl();
			this.SuspendLayout();
			// 
			// iconPictureBox
			// 
			this.iconPictureBox.BackColor = System.Drawing.Color.Transparent;
			this.iconPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
			this.iconPictureBox.Location = new System.Drawing.Point(2, 1);
			this.iconPictureBox.Name = "iconPictureBox";
			this.iconPictureBox.Size = new System.Drawing.Size(16, 16);
			this.iconPictureBox.TabStop = false;
			this.iconPictureBox.Click += new System.EventHandler(this.OnIconClick);
			this.iconPictureBox.MouseDown += new MouseEventHandler(this.OnMouseDown);
			this.iconPictureBox.MouseUp += new MouseEventHandler(this.OnMouseUp);
			// 
			// lineLabel
			// 
			this.lineLabel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lineLabel.Location = new System.Drawing.Point(22, 2);
			this.lineLabel.Name = "lineLabel";
			this.lineLabel.Size = new System.Drawing.Size(80, 16);
			this.lineLabel.TabIndex = 0;
			this.lineLabel.Text = "";
			this.lineLabel.Click += new System.EventHandler(this.OnLineClick);
			this.lineLabel.MouseDown += new MouseEventHandler(this.OnMouseDown);
			this.lineLabel.MouseUp += new MouseEventHandler(this.OnMouseUp);
			// 
			// partyLabel
			// 
			this.partyLabel.Cursor = System.Windows.Forms.Cursors.Hand;
			this.partyLabel.Location = new System.Drawing.Point(104, 2);
			this.partyLabel.Name = "partyLabel";
			this.partyLabel.Size = new System.Drawing.Size(180, 16);
			this.partyLabel.TabIndex = 1;
			this.partyLabel.Text = "";
			this.partyLabel.Click += new System.EventHandler(this.OnPartyClick);
			this.partyLabel.MouseDown += new MouseEventHandler(this.OnMouseDown);
			this.partyLabel.MouseUp += new MouseEventHandler(this.OnMouseUp);
			// 
			// CommunicationsListItem
			// 
			this.Controls.Add(this.partyLabel);
			this.Controls.Add(this.lineLabel);
			this.Controls.Add(this.iconPictureBox);
			this.Name = "CommunicationsListItem";
			this.Size = new System.Drawing.Size(288, 19);
			this.Click += new System.EventHandler(this.OnRowClick);
			this.Resize += new System.EventHandler(this.OnResize);
			this.ResumeLayout(false);
		}

		private void OnResize(object sender, EventArgs e)
		{
			// The party takes whatever the icon and line label leave.
			this.partyLabel.Width = Math.Max(0, this.Width - this.partyLabel.Left - 2);
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			// Labels copy the row colour so selection highlighting covers the whole row.
			this.lineLabel.BackColor = this.BackColor;
			this.partyLabel.BackColor = this.BackColor;
			base.OnBackColorChanged(e);
		}

		private void OnIconClick(object sender, EventArgs e)
		{
			if (IconClicked != null)
				IconClicked(this, e);
		}

		private void OnLineClick(object sender, EventArgs e)
		{
			if (LineClicked != null)
				LineClicked(this, e);
		}

		private void OnPartyClick(object sender, EventArgs e)
		{
			if (PartyClicked != null)
				PartyClicked(this, e);
		}

		private void OnRowClick(object sender, EventArgs e)
		{
			if (LineSelected != null)
				LineSelected(this, e);
		}

		#endregion
	}
}
