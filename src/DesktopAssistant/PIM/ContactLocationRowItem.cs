/*
 * Shows one contact location as a list row with a bold source name, an ellipsized folder path
 * whose full text is also its tooltip, and a check icon that appears only when the location's
 * NodeInfo is recursive. The constructor hides the empty parts and widens their neighbours to fill
 * the space. Each child control passes its click and mouse events to the row's own handlers, so a
 * click anywhere on the row acts on the row.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;

using SyriFen.Controls;
using SyriFen.Search;
using SyriFen.Controls.Library;
using SyriFen.PIM;

namespace SyriFen.DesktopAssistant.PIM 
{
	public class ContactLocationRowItem : ListRowItemBase
	{
		ContactLocation location;
		private SyriFen.Controls.EllipsisLabel sourceName;
		private SyriFen.Controls.EllipsisLabel folderPath;
		private System.Windows.Forms.PictureBox checkImage;

		public ContactLocationRowItem( ContactLocation location )
		{
			InitializeComponent();
			this.location = location;
            // The cast needs location.Data to hold a NodeInfo, and its IsRecursive flag decides
            // whether the check icon shows.
            NodeInfo nodeinfo = (NodeInfo) location.Data;
			sourceName.Text = location.SourceName;
			folderPath.Text = location.FolderPath;
			ToolTips.SetToolTip( folderPath, folderPath.Text );

			UpdateIconColor();

            checkImage.Visible = nodeinfo.IsRecursive;

			// A hidden part gives its width to the control on its left. The icon is handled first
			// so that a hidden path also passes on what it gained: with no icon and no path,
			// sourceName becomes 135 + (200 + 23) = 358 wide.
			folderPath.Visible = (folderPath.Text.Length > 0);
			if(!checkImage.Visible)
				folderPath.Width += checkImage.Width;
			if(!folderPath.Visible)
				sourceName.Width += folderPath.Width;
		}

		/// <summary>
		/// Runs on each Controls.Add in InitializeComponent, so all three children are wired before
		/// the constructor sets any text.
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			e.Control.Click += new EventHandler( this.OnClick );
			e.Control.DoubleClick += new EventHandler( this.OnDoubleClick );
			
			e.Control.MouseDown += new MouseEventHandler( this.OnMouseDown );
			e.Control.MouseUp += new MouseEventHandler( this.OnMouseUp );
			e.Control.MouseMove += new MouseEventHandler( this.OnMouseMove );

			base.OnControlAdded( e );
		}

		/// <summary>
		/// Replaces the current check image with a copy recoloured by ReplaceColor to the flat-area
		/// text colour.
		/// </summary>
		public void UpdateIconColor() 
		{
			checkImage.Image = SyriFen.Controls.Library.AppColors.FlatControl.ReplaceColor( checkImage.Image, SyriFen.Controls.Library.AppColors.FlatArea.Text.Color );
		}
	
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactLocationRowItem));
			this.sourceName = new SyriFen.Controls.EllipsisLabel();
			this.folderPath = new SyriFen.Controls.EllipsisLabel();
			this.checkImage = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.checkImage)).BeginInit();
			this.SuspendLayout();
			// 
			// sourceName
			// 
			this.sourceName.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left);
			this.sourceName.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Bold);
			this.sourceName.Location = new System.Drawing.Point(1, 1);
			this.sourceName.Size = new System.Drawing.Size(135, 22);
			this.sourceName.TabIndex = 0;
			this.sourceName.Text = "sourceName";
			this.sourceName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.sourceName.WordWrap = false;
			// 
			// folderPath
			// 
			this.folderPath.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.folderPath.Font = new System.Drawing.Font("Tahoma", 8.5F);
			this.folderPath.Location = new System.Drawing.Point(136, 1);
			this.folderPath.Name = "folderPath";
			this.folderPath.Size = new System.Drawing.Size(200, 22);
			this.folderPath.TabIndex = 1;
			this.folderPath.Text = "folderPath";
			this.folderPath.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.folderPath.WordWrap = false;
			// 
			// checkImage
			// 
			this.checkImage.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.checkImage.Image = ((System.Drawing.Image)(resources.GetObject("checkImage.Image")));
			this.checkImage.Location = new System.Drawing.Point(336, 1);
			this.checkImage.Name = "checkImage";
			this.checkImage.Size = new System.Drawing.Size(23, 22);
			this.checkImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.checkImage.TabIndex = 2;
			this.checkImage.TabStop = false;
			// 
			// ContactLocationRowItem
			// 
			this.Controls.Add(this.checkImage);
			this.Controls.Add(this.folderPath);
			this.Controls.Add(this.sourceName);
			this.Name = "ContactLocationRowItem";
			this.Size = new System.Drawing.Size(360, 24);
			((System.ComponentModel.ISupportInitialize)(this.checkImage)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		public ContactLocation Location 
		{ 
			get 
			{
				return location;
			}
		}
	
	}
}
