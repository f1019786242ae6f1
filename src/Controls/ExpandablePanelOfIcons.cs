/*
 * Keeps a right-anchored row of 16-pixel picture boxes whose total width grows and shrinks with
 * the images they hold. Icons are created, added to the child controls and tracked in an ordered
 * list. Reposition sizes the control to the sum of the shown image widths plus two pixels each,
 * keeps its right edge fixed, and places the last icon in the list at the left and the first at
 * the right. Boxes without an image are hidden and take no space. Adding an icon does not lay it
 * out: callers set its Image and then call Reposition.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Library;

namespace SyriFen.Controls
{
    public class ExpandablePanelOfIcons : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        public ExpandablePanelOfIcons()
        {
            this.InitializeComponent();

            if (!this.DesignMode)
            {
                this.Reposition();
            }
        }

        /// <summary>
        /// Appends to the list, so after Reposition the new icon is the leftmost one.
        /// </summary>
        public PictureBox AddIcon()
        {
            PictureBox pb = this.AddPictureBoxToControls();
            this.pictureBoxArray.Add(pb);
            return pb;
        }

        public PictureBox AddIconAtPosition(int pos)
        {
            PictureBox pb = new PictureBox();
			pb.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pb.Location = new System.Drawing.Point(2, 0);
			pb.Name = "icon0";
			pb.Size = new System.Drawing.Size(16, 16);
			pb.TabIndex = 1;
			pb.TabStop = false;
            Controls.Add(pb);

            // Positions past the end append; a negative position reaches Insert, which throws
            // ArgumentOutOfRangeException.
            if (pos < this.pictureBoxArray.Count)
            {
                this.pictureBoxArray.Insert(pos, pb);
            }
            else
            {
                this.pictureBoxArray.Add(pb);
            }

            return pb;
        }

        /// <summary>
        /// Drops the image reference without disposing it, then lays out the remaining icons.
        /// </summary>
        public void RemoveIcon(PictureBox pb)
        {
            this.pictureBoxArray.Remove(pb);
            this.Controls.Remove(pb);
            pb.Image = null;
            this.Reposition();
        }
                
        private PictureBox AddPictureBoxToControls()
        {
            PictureBox pb = new PictureBox();
			pb.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			pb.Location = new System.Drawing.Point(2, 0);
			pb.Name = "icon0";
			pb.Size = new System.Drawing.Size(16, 16);
			pb.TabIndex = 1;
			pb.TabStop = false;
            Controls.Add(pb);
            
            return pb;
        }

        public void Reposition()
        {
            // Example: images 16 and 20 wide give w = 40; with Right at 200, the control moves to
            // Left 160 with Width 40.
            int w = 0;
            foreach (PictureBox pb in pictureBoxArray)
            {
                if (pb.Image != null)
                {
                    w += pb.Image.Width + 2;
                }
            }
            // Left is moved first and the width set after, so the right edge stays where it was.
            this.Left = this.Right - w;
            this.Width = w;

            {
	            int pos = 2;
                {
	                // Walks backwards from position 2. For list order 16 then 20, the 20-wide icon
	                // sits at x 2, the 16-wide one at 24, and it ends at 40, matching w.
	                for (int i = this.pictureBoxArray.Count - 1; i >= 0 ; i--)
	                {
	                    PictureBox pb = this.pictureBoxArray[i] as PictureBox;
	                    if (pb != null)
	                    {
	                        if (pb.Image != null)
	                        {
	                            pb.Visible = true;
	                            pb.Left = pos;
	                            pos += pb.Image.Width + 2;
	                        }
	                        else
	                        {
	                            pb.Visible = false;
	                        }
	                    }
	                }
                }
            }
        }

        protected override void Dispose( bool disposing )
        {
            // Every box has its image detached, whether or not disposing is true; the images
            // themselves are not disposed here.
            foreach (PictureBox pb in this.pictureBoxArray)
            {
                pb.Image = null;
            }
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }     

        protected override void OnPaint(PaintEventArgs e)
        {
            // Right-to-left only: after dropping the clip, fills a one-pixel column just left of
            // the client area.
            if (RightToLeft == RightToLeft.Yes)
            {
                e.Graphics.ResetClip();
                e.Graphics.FillRectangle(Brushes.Green, -1, 0, 1, Height);
            }
            base.OnPaint (e);
        }

        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            if (RightToLeft == RightToLeft.Yes)
            {
                pevent.Graphics.ResetClip();
                pevent.Graphics.FillRectangle(Brushes.Red, -1, 0, 1, Height);
            }
            base.OnPaintBackground (pevent);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
			this.Name = "ExpandablePanelOfIcons";
			this.Size = new System.Drawing.Size(18, 16);
			this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Initialized with the field, before the constructor body runs, so the Reposition call
        /// there finds an empty list and sets the width to 0.
        /// </summary>
        private readonly ArrayList pictureBoxArray = new ArrayList(0);
    }
}
