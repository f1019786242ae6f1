/*
 * Shows one call-forward profile's name in an editable label inside a list row, and writes edits
 * back to the profile. Update binds row data, bolds the name of the active profile, and refreshes
 * the text unless an edit is under way. previousLabel keeps the text from when editing began, so
 * Edit and CancelEditing can restore it; FinishEditing and ValidateEdit clear it. The
 * StartingEdit, EndingEdit and Changed events let the owning list react to edits.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;

namespace SyriFen.YA3.ConfigurationWindow
{
	public class CallForwardProfileRowItem : RowControlBase
	{
		private SyriFen.Controls.EditLabelControl profileNameEditLabel;

		private bool editing = false;
		private string previousLabel = null;
		/// <summary>
		/// Is null whenever rowData is not a CallForwardProfileListData.
		/// </summary>
		private CallForwardProfileListData data
		{
			get { return this.rowData as CallForwardProfileListData; }
			set { rowData = value; }
		}
	
		public event EventHandler Changed;
		public event EventHandler StartingEdit;
		public event EventHandler EndingEdit;

		public CallForwardProfileRowItem()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.profileNameEditLabel.EditOnDoubleClick = true;
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.profileNameEditLabel = new SyriFen.Controls.EditLabelControl();
			this.SuspendLayout();
			// 
			// profileNameEditLabel
			// 
			this.profileNameEditLabel.AutoHideEmptyEdit = true;
			this.profileNameEditLabel.BackColor = System.Drawing.SystemColors.Control;
			this.profileNameEditLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.profileNameEditLabel.EditLabel = true;
			profileNameEditLabel.EmptyLabel = "";
			this.profileNameEditLabel.Location = new System.Drawing.Point(1, 1);
			this.profileNameEditLabel.MaxLength = 32767;
			this.profileNameEditLabel.Multiline = false;
			this.profileNameEditLabel.Name = "profileNameEditLabel";
			this.profileNameEditLabel.SelectBeforeEdit = true;
			this.profileNameEditLabel.Size = new System.Drawing.Size(148, 16);
			this.profileNameEditLabel.TabIndex = 0;
			this.profileNameEditLabel.TabStop = false;
			this.profileNameEditLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.profileNameEditLabel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnProfileNameEditLabelMouseUp);
			this.profileNameEditLabel.FinishedEditing += new System.EventHandler(this.OnFinishedEditing);
			this.profileNameEditLabel.StartedEditing += new System.EventHandler(this.OnStartedEditing);
			this.profileNameEditLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnProfileNameEditLabelMouseDown);
			this.profileNameEditLabel.TextChanged += new System.EventHandler(this.OnEditLabelTextChanged);
            this.profileNameEditLabel.LostFocus += new EventHandler(ControlLostFocus);			
			
			this.Controls.Add(this.profileNameEditLabel);
			this.DockPadding.All = 1;
			this.Name = "CallForwardProfileRowItem";
			this.Size = new System.Drawing.Size(150, 18);
			this.ResumeLayout(false);


		}
		#endregion

		public override string Text
		{
			get { return profileNameEditLabel.Text; }
			set 
			{ 
				// Trims the value, so "  Home " is stored and shown as "Home", and the tooltip
				// always shows the trimmed text.
				profileNameEditLabel.Text = value.Trim();
				SyriFen.Controls.ToolTips.SetToolTip(profileNameEditLabel.ToolTipTarget, profileNameEditLabel.Text);
			}
		}

		#region Begein, Cancel, and End Editing Functions

		public void Edit()
		{
			// A label left over from an unfinished edit is put back before a new edit starts.
			if(previousLabel != null)
				Text = previousLabel;

			editing = true;
			profileNameEditLabel.Edit();
		}/* void Edit() */

        public void FinishEditing()
        {
            editing = false;
            profileNameEditLabel.FinishEditing();
            previousLabel = null;
        }

        public bool Editing
        {
            get { return editing;  }
        }

		public string PreviousLabel
		{
			get { return previousLabel; }
		}

		public void CancelEditing()
		{
			editing = false;
			profileNameEditLabel.CancelEdit();
			
			if(previousLabel != null)
				Text = previousLabel;
			previousLabel = null;
		}/* void CancelEditing() */

		/// <summary>
		/// Clearing previousLabel accepts the current text, so a later CancelEditing no longer
		/// reverts it.
		/// </summary>
		public  void ValidateEdit()
		{
			previousLabel = null;
		}
		#endregion

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint (e);
			// Keeps the label's background matched to the row's, for example when the row's colour
			// changes on selection.
			profileNameEditLabel.BackColor = this.BackColor;
		}

		private void OnFinishedEditing(object sender, EventArgs e)
		{
			// EndingEdit fires before the profile name is updated, and Changed fires after it.
			if(EndingEdit != null)
				EndingEdit(this, e);

			// Update the name in the underlying profile
			if (data != null)
				data.profile.Name = Text;

			editing = false;
			if(Changed != null)
				Changed(this, e);	

            this.Parent.Focus();
		}/* OnFinishedEditing() */

		private void OnStartedEditing(object sender, EventArgs e)
		{
			if(StartingEdit != null)
				StartingEdit(this, e);

			// Only the first start records the label, so a repeated start keeps the original text.
			if(previousLabel == null)
				previousLabel = Text;
			editing = true;
		}

		private void OnEditLabelTextChanged(object sender, EventArgs e)
		{
			// Update the underlying profile when the name changes
			if (data != null)
				data.profile.Name = Text;
		}

		private void OnProfileNameEditLabelMouseDown(object sender, MouseEventArgs e)
		{
			// Mouse input reaches the row only when it is bound to data.
			if(data != null)
			{
				OnMouseDown(e);
				profileNameEditLabel.Focus();
			}
		}/* OnProfileNameEditLabelMouseDown() */

		private void OnProfileNameEditLabelMouseUp(object sender, MouseEventArgs e)
		{
			// Mouse-up is passed to the row only while it is not already selected.
			if(data != null && !data.IsSelected)
				OnMouseUp(e);
		}/* OnProfileNameEditLabelMouseUp() */

		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
		{
			// Tab while editing commits the edit as if it had finished, then normal Tab handling
			// continues.
			if( keyData == System.Windows.Forms.Keys.Tab && editing)
			{
				OnFinishedEditing (this, new EventArgs());
				this.Focus();
			}

			return base.ProcessCmdKey (ref msg, keyData);
		}

        private void ControlLostFocus(object sender, EventArgs e)
        {
            // Focus that moves elsewhere inside this row leaves the label selected.
            if (!this.ContainsFocus)
                profileNameEditLabel.Selected = false;
        }

		public override void Update(IRowData row)
		{
			if(row != null)
			{
				this.data = row as CallForwardProfileListData;
				
				if (data.ActiveProfile)
					profileNameEditLabel.Font = new Font(profileNameEditLabel.Font, FontStyle.Bold);
				else
					profileNameEditLabel.Font = new Font(profileNameEditLabel.Font, FontStyle.Regular);

				// Leaves alone text the user is typing.
				if(!this.editing)
					this.Text = data.profile.Name;
				profileNameEditLabel.Enabled = true;
			}
			else
			{
				// An unbound row clears and disables its label.
				data = null;
				Text = String.Empty;
				profileNameEditLabel.Enabled = false;
			}
			Invalidate();
        }
    }/* class CallForwardProfileRowItem */
}
