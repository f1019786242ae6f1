using System;
using System.ComponentModel;
    using System.Collections;
using System.Drawing.Drawing2D;

namespace SyriFen.YA3.ConfigurationWindow
{
	using System.Drawing;
	using System.Windows.Forms;
	using SyriFen.Controls.Library;

	/// <summary>
	/// List of the configuration window's property sheet names.
	/// </summary>
	public class ConfigurationWindowList : System.Windows.Forms.UserControl
	{

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// When false, mouse clicks cannot change the page, but arrow keys still can.
		/// </summary>
		private bool canChangeSelection;

		public bool CanChangeSelection
		{
			set{canChangeSelection = value;}
		}

		//Tooltip
        
		private System.Windows.Forms.ToolTip theToolTip = new System.Windows.Forms.ToolTip();
		private ArrayList items;
		private readonly Hashtable itemRegions;
		private int selectedIndex;
		public ConfigurationWindowList()
		{
                        
			//initialize the arraylist
			this.items = new ArrayList();
			this.itemRegions = new Hashtable();
			InitializeComponent();
			// UserPaint with DoubleBuffer and AllPaintingInWmPaint lets OnPaint draw everything
			// without flicker. ResizeRedraw repaints the rounded border when the size changes.
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			this.canChangeSelection = true;
			this.GotFocus += new EventHandler(OnFocusChanged);
			this.LostFocus += new EventHandler(OnFocusChanged);
			theToolTip.ShowAlways = true;
            // A zero delay shows the tooltip for a truncated name at once when hovering. Mono's timer
            // takes no zero interval (its tooltip threw as it popped up) and its Show needs no delay.
            if (Type.GetType("Mono.Runtime") == null)
                theToolTip.AutomaticDelay = 0;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			// This unsubscribe runs even when disposing is false, and during finalization the
			// events may already be unusable.
			GotFocus -= new EventHandler(OnFocusChanged);
			LostFocus -= new EventHandler(OnFocusChanged);
			
			if (theToolTip != null)
			{
				theToolTip.Dispose();
				theToolTip = null;
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region key handling
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{

			if (keyData == Keys.Down)
			{
				// Stops at the last item. Returning false passes the key on, so Up/Down at either
				// end can move focus elsewhere.
				if (this.items.Count > this.selectedIndex + 1) 
				{
					this.SelectedIndex++;
					this.Invalidate();
					// Update forces an immediate repaint instead of waiting for the next paint
					// message.
					this.Update();
					return true;
				}
				
			}
			else if (keyData == Keys.Up)
			{
				if (this.selectedIndex >0) 
				{
					SelectedIndex--;
					this.Invalidate();
					this.Update();
					return true;
				}
				
			}
			return false;
		}
		#endregion

		#region drawing code
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			//Fill the background
			g.FillRectangle(AppColors.FlatArea.Basis.SolidBrush, e.ClipRectangle);

			// Draw the border around the entire configuration list
			GraphicsPath pathWhole = new GraphicsPath();
			// The border corners use about 8-pixel arcs. The right and bottom edges are inset by
			// one or two pixels so the pen stays inside the client area.
			pathWhole.AddArc(1, 1, 8, 8, 180, 90);
			pathWhole.AddArc(Width - 10, 1, 8, 9, 270, 90);
			pathWhole.AddLine(Width - 1, 6, Width - 1, Height - 7);
			pathWhole.AddArc(Width - 11, Height - 11, 9, 9, 0, 90);
			pathWhole.AddLine(Width - 7, Height - 1, 6, Height - 2);
			pathWhole.AddArc(1, Height - 10, 8, 8, 90, 90);
			pathWhole.CloseFigure();
			g.DrawPath(AppColors.FlatControl.Basis.MediumPen, pathWhole);

			// Loop through each item in the configuration list
			int itemHeight = 28;
			for (int i = 0; i < items.Count; i++)
			{
				Rectangle itemRect = new Rectangle(0, i * itemHeight, Width, itemHeight);

				//Draw the selected item
				if (SelectedIndex == i)
				{
					// The first item is filled with a rounded top-left and top-right so that it
					// matches the border's corners.
					if (SelectedIndex == 0)
					{
						GraphicsPath pathTop = new GraphicsPath();
						pathTop.AddArc(itemRect.X, itemRect.Y, 8, 8, 180, 90);
						pathTop.AddArc(itemRect.Width - 10, 1, 8, 9, 270, 90);
						pathTop.AddLine(itemRect.X + itemRect.Width, itemRect.Y + itemRect.Height, itemRect.X, itemRect.Y + itemRect.Height);
						pathTop.CloseFigure();
						g.FillPath(AppColors.FlatControl.Basis.SolidBrush, pathTop);
						if (Focused)
						{
							GraphicsPath pathTopDotted = new GraphicsPath();
							pathTopDotted.AddArc(itemRect.X + 2, itemRect.Y + 2, 8, 8, 180, 90);
							pathTopDotted.AddArc(itemRect.Width - 11, itemRect.Y + 2, 8, 8, 270, 90);
							pathTopDotted.AddLine(itemRect.X + itemRect.Width - 3, itemRect.Y + itemRect.Height, itemRect.X + 2, itemRect.Y + itemRect.Height);
							pathTopDotted.CloseFigure();
							g.DrawPath(AppColors.FlatControl.Focus.DottedPen, pathTopDotted);
						}
					}
					else
					{
						g.FillRectangle(AppColors.FlatControl.Basis.SolidBrush, itemRect);
						if (Focused)
						{
							g.DrawRectangle(AppColors.FlatControl.Focus.DottedPen, new Rectangle(itemRect.X + 2, itemRect.Y, itemRect.Width - 5, itemRect.Height));
						}
					}
				}

				// Generate the region of the item
				itemRegions[items[i]] = new Region(itemRect);

				// Calculate the center of the rectange
				int fontHeight = (int)g.MeasureString((String)items[i], AppFonts.TextFont).Height;
				// Centers the text vertically, with 10 pixels of padding on each side. With a
				// 16-pixel font, the text starts at 28*i + 6.
				Rectangle itemTextRect = new Rectangle(itemRect.X + 10, itemRect.Y + (itemHeight - fontHeight) / 2, itemRect.Width - 20, fontHeight);

				// Draw the configuration list text
				using (StringFormat format = StringFormat.GenericDefault.Clone() as StringFormat)
				{
					if (format != null)
					{
						format.FormatFlags = StringFormatFlags.NoClip;
						format.Trimming = StringTrimming.EllipsisCharacter;
						format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
                
						if (RightToLeft == RightToLeft.Yes)
						{
							format.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
						}
						else
						{
							format.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
						}

						g.DrawString((String)items[i], AppFonts.TextFont,
							AppColors.FlatControl.Text.SolidBrush, itemTextRect, format);

						// Restore the default formatting
						format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
					}
				}
			}

			base.OnPaint(e);
		}
		#endregion

		#region mouse handling
		//Mouse up
		protected override void OnMouseUp(MouseEventArgs e)
		{
			//See if the mouse up was over an item
			if (this.canChangeSelection)
			{
			 for (int i=0;i<this.items.Count;i++) 
			 {
				 // Tag the selected item for future redraw reference
				 Region theRegion = this.itemRegions[items[i]] as Region;
				 // Clicking an item that is already selected does not raise SelectedIndexChanged.
				 if(theRegion != null && theRegion.IsVisible(e.X, e.Y))
				 {
					 if (this.selectedIndex != i) 
					 {
						 SelectedIndex = i;
						 break;
					 }
				 }
			 }
			}
			 //Call the base method
			base.OnMouseUp(e);
		}

		//Mouse move
		protected override void OnMouseMove(MouseEventArgs e)
		{
			using (Graphics theGraphics = this.CreateGraphics())
			{
				for (int i=0;i<this.items.Count;i++) 
				{
					// Tag the selected item for future redraw reference
					Region theRegion = this.itemRegions[items[i]] as Region;
					if(theRegion != null && theRegion.IsVisible(e.X, e.Y))
					{
						// The tooltip's Tag records which item it is showing, so that moving
						// within the same item does not show it again.
						if (this.theToolTip.Tag == items[i])
						{
							break;
						}
						// This is the only way to get the true width of a string.  Each time, 
						// let AppFonts recalculate the TextFont.  Basically, TextFont can change 
						// if the user modifies Properties/Appearance/Appearance Settings.
						// The basics here are that there is just a little bit of padding around 
						// the sides.  This will allow us to see when the text has been truncated
						// and the ToolTip needs to be displayed with the full text.
						if (theGraphics.MeasureString((String)items[i], AppFonts.TextFont).Width > (this.Width - 20))
						{
							// Mono shows it at the pointer, where it took the click meant for the item;
							// it goes below the pointer, as on Windows.
							if (Type.GetType("Mono.Runtime") != null)
								this.theToolTip.Show(items[i].ToString(), this, e.X, e.Y + SystemInformation.CursorSize.Height);
							else
								this.theToolTip.Show(items[i].ToString(), this);
							// See above for why this is here.
							this.theToolTip.Tag = items[i];
						}
						else if (this.theToolTip.Tag != null)
						{
							this.theToolTip.Hide(this);
							this.theToolTip.Tag = null;
						}
					}
				}
			}
			
			//Call the base method
			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			// Hides the tooltip on leave; otherwise, with ShowAlways set, it would stay up after
			// the pointer has gone.
			if(theToolTip.Tag != null)
			{
				theToolTip.Hide(this);
				theToolTip.Tag = null;
			}
			base.OnMouseLeave(e);
		}

		#endregion

		#region other handlers
		
		//When the focus changes, refresh the canvas
		private void OnFocusChanged(object sender, EventArgs e)
		{
			Invalidate();
		}
		#endregion

		#region events
		public event EventHandler SelectedIndexChanged;

		#endregion
		#region properties
		public ArrayList Items
		{
			get{return items;}
			// Replacing the list does not repaint or clear the old hit regions until the next
			// paint.
			set{items = value;}
		}

		public int SelectedIndex
		{
			get {return selectedIndex;}
			// There is no bounds check, and the event fires even when the value is unchanged.
			// Refresh runs before the event, so handlers see the new selection already drawn.
			set {selectedIndex = value; this.Refresh(); if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);}
		}
		#endregion
	}
}
