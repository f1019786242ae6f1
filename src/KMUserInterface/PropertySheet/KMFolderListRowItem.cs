/*
 * Shows one folder entry in a list row, with the path in an ellipsis label and a hidden second
 * label that can be shown in front of it to mark the folder unresolved. Text splits an incoming
 * string into a recursive flag and a folder part through KMIndex, then adds the directive back on
 * read. IsDeleted moves and narrows the path label by the marker's width when set, and reverses
 * that when cleared.
 */
using SyriFen.Controls;
using SyriFen.Library;
using SyriFen.Search.KMSearch;
using System;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.YA3;

namespace SyriFen.KMUserInterface.PropertySheet
{
    public class KMFolderListRowItem : SyriFen.Controls.ListRowItemBase
    {
        private bool isDeleted;
        private bool recursive;
        private EllipsisLabel label;
        private Label labelDeleted;
        private Font savedFont;

        public KMFolderListRowItem()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Set up label 
            this.label.Text = string.Empty;
            isDeleted = false;
            // Kept so IsDeleted can put the designer font back after switching to the marker's
            // italic underlined font.
            savedFont = label.Font;
            recursive = false;

            labelDeleted.Text = LocalizationHelper.LoadString("kmolfolderunresolved", YA3.ResourceHelper.GetResourceManager());
        }
        public KMFolderListRowItem(string text) : this()
        {
            this.Text = text;
        }

        public bool IsDeleted
        {
            get { return isDeleted; }
            set 
            {
                // Returning on an unchanged value stops the width shift from being applied twice,
                // which would move the label by two marker widths.
                if (isDeleted == value)
                    return;

                isDeleted = value;
                if (value)
                {
                    // Default strings have been declared when the item has been created
                    labelDeleted.Visible = true;

                    label.Font = labelDeleted.Font;
                    label.Left += labelDeleted.Width;
                    label.Width -= labelDeleted.Width;
                }
                else
                {
                    labelDeleted.Visible = false;

                    label.Font = savedFont;
                    label.Left -= labelDeleted.Width;
                    label.Width += labelDeleted.Width;
                }
            }
        }

        public string Text
        {
            get 
            {
                string text = label.Text;

                if (recursive)
                    text += KMIndex.RecursiveDirective;

                return text;
            }

            set 
            {
                // The getter appends KMIndex.RecursiveDirective again when this flag is set, so a
                // value that ended with it reads back with that ending.
                this.recursive = value.EndsWith(KMIndex.RecursiveDirective);
                label.Text = KMIndex.FolderPart(value);

                ToolTips.SetToolTip(label, label.Text);
            }
        }




        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.label = new SyriFen.Controls.EllipsisLabel();
            this.labelDeleted = new SyriFen.Controls.FlatLabel();
            this.SuspendLayout();
            // 
            // label
            // 
            this.label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
            this.label.BackColor = System.Drawing.Color.Transparent;
            this.label.Location = new System.Drawing.Point(0, 0);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(100, 18);
            this.label.TabIndex = 0;
            this.label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label.WordWrap = false;
            this.label.DoubleClick += new System.EventHandler(this.OnDoubleClick);
            this.label.Click += new System.EventHandler(this.OnClick);
            this.label.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.label.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            // 
            // labelDeleted
            // 
            this.labelDeleted.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Italic | System.Drawing.FontStyle.Underline))), System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.labelDeleted.Location = new System.Drawing.Point(0, 0);
            this.labelDeleted.Name = "labelDeleted";
            this.labelDeleted.Size = new System.Drawing.Size(85, 18);
            this.labelDeleted.TabIndex = 1;
            this.labelDeleted.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelDeleted.Visible = false;
            this.labelDeleted.DoubleClick += new System.EventHandler(this.OnDoubleClick);
            this.labelDeleted.Click += new System.EventHandler(this.OnClick);
            this.labelDeleted.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnMouseDown);
            this.labelDeleted.MouseUp += new System.Windows.Forms.MouseEventHandler(this.OnMouseUp);
            // 
            // KMFolderListRowItem
            // 
            this.Controls.Add(this.labelDeleted);
            this.Controls.Add(this.label);
            this.Name = "KMFolderListRowItem";
            this.Size = new System.Drawing.Size(100, 18);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
