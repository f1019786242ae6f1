namespace SyriFen.Controls
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Windows.Forms;
	using System.Resources;

	/// <summary>
	/// Summary description for EditControlBackground.
	/// </summary>
	public class EditControlBackground : System.Windows.Forms.Panel
	{
		private const int  WS_EX_LAYOUTRTL = 0x400000;           // Right to left mirroring
        private const int WS_EX_NOINHERITLAYOUT = 0x00100000;   // Turns off right to left mirroring inherited from parent control

		private GraphicsPath		textBoxOutsideCurve;

		/// <summary>
		/// Constructor with styles
		/// </summary>
		public EditControlBackground()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Don't Flicker!!
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			base.OnSizeChanged(null);
		}

		/// <summary>
		/// Handle RightToLeft changes (this is the only way RTL seems to work in the framework)
		/// </summary>
		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				System.Windows.Forms.CreateParams cp = base.CreateParams;

				if (!this.DesignMode)
				{
					if (this.RightToLeft == RightToLeft.Yes)
					{
						// Both flags are set together so this control's own layout is mirrored
						// while its children do not inherit the mirroring. In design mode the
						// layout is left unmirrored.
						cp.ExStyle |= WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT;
					}
				}

				return cp;
			}
		}

		/// <summary>
		/// Paint ourselves and spawn children appropriately.
		/// </summary>
		/// <param name="pe">PaintEventArgs</param>
		
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Painting stops once disposal has begun, because the path may already be released.
			if(disposed)
				return;

			Graphics g = pe.Graphics;
			// Anti-aliasing is used only for the curved outline. It is switched off so the inner
			// rectangle keeps hard edges.
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.FillPath(SyriFen.Controls.Library.AppColors.EditArea.Shadow.SolidBrush, textBoxOutsideCurve);
			g.DrawPath(SyriFen.Controls.Library.AppColors.EditArea.DisabledOutline.ThinPen, textBoxOutsideCurve);
			g.SmoothingMode = SmoothingMode.None;

			// For a 100 by 30 control the rectangle covers x 4-97 and y 4-27. The shadow fill
			// therefore stays visible as a 4-pixel band at the top and left and a 2-pixel band at
			// the right and bottom.
			g.FillRectangle(SyriFen.Controls.Library.AppColors.EditArea.Basis.SolidBrush, new Rectangle(new Point(4,4), new Size(this.Width - 6, this.Height - 6)));
		}

		/// <summary>
		/// OnSizeChanged.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			if(disposed)
				return;
			base.OnSizeChanged(e);
			// With an empty size the previous path is kept.
			if(this.Size.IsEmpty)
				return;

			// Width - 1 and Height - 1 keep the 1-pixel outline inside the client area.
			SyriFen.Library.Gfx.ReplacePath(ref textBoxOutsideCurve, SyriFen.Library.Gfx.MakeRoundRectPath(4, this.Width - 1, this.Height - 1));
			this.Invalidate();
		}

		/// <summary>
		/// Free resources
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// This flag is set first so that paint and resize calls arriving during base disposal
			// return early.
			disposed = true;
			if(disposing)
				cleanUp();
			base.Dispose (disposing);
		}
		private void cleanUp()
		{
			SyriFen.Library.Gfx.DoDispose(this.textBoxOutsideCurve);
		}

		private bool disposed = false;

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
	}
}
