using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Remoting.Messaging;
using SyriFen.Library;
using SyriFen.Controls.Library;

namespace SyriFen.Controls
{
	/// <summary>
	/// A panel that paints its own rounded corners in the app colour scheme and mirrors its layout
	/// when RightToLeft is Yes.
	/// </summary>
	[Designer(typeof(DialogInnerPanelDesigner))]
	public class DialogInnerPanel : Panel
	{
		private const int WS_EX_LAYOUTRTL = 0x400000;
		private const int WS_EX_NOINHERITLAYOUT = 0x100000;

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;

				// Mirroring is skipped in the designer, so the form still lays out left to right
				// while it is being edited.
				if (!DesignMode)
				{
					if (RightToLeft == RightToLeft.Yes)
					{
						// With NOINHERITLAYOUT set, the panel mirrors itself but its child windows
						// do not inherit the mirroring.
						createParams.ExStyle |= WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT;
					}
				}

				return createParams;
			}
		}

		[Browsable(true), Description("Specifies the curve size of the corners.")]
		public int CurveHeight
		{
			get { return curveHeight; }

			set
			{
				curveHeight = value;
				curveHeightPlusOne = value + 1;

				// Rebuilds the rounded path for the new curve size. A null EventArgs is passed on
				// to the base handler and any SizeChanged subscribers.
				OnSizeChanged(null);
			}
		}

		// Specifies the height of the curve in the round corners.
		int curveHeight = 5;
		/// <summary>
		/// Always equals curveHeight + 1; the CurveHeight setter keeps both in step. With the
		/// default 5, each background corner fill is a 6x6 square.
		/// </summary>
		int curveHeightPlusOne = 6;

		private bool disposed;

		public DialogInnerPanel()
		{
			InitializeComponent();

			// Rearranged from the .NET Control class constructor.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);

			// The panel keeps this subscription until Dispose removes it, so an undisposed panel
			// stays reachable from AppColors.
			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);

			backgroundBrush = new SolidBrush(Color.Black);

			// Call OnFontChanged at the appropriate time.
			Font = AppFonts.TextFont;

			panelPath = new GraphicsPath();

			// Builds the first path. Until this runs, panelPath is an empty path.
			base.OnSizeChanged(null);
		}

		private void InitializeComponent()
		{
		}

		private void MyInvalidate()
		{
			Invalidate(true);
		}

		[OneWay]
		private void OnStockPaintObjectsChanged()
		{
			// A colour change can still arrive after Dispose, so it is ignored here.
			if (disposed)
			{
				return;
			}

			MyInvalidate();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Set first so paint and colour callbacks that arrive during teardown return
				// early.
				disposed = true;

				if (disposing)
				{
					Gfx.DisposePath(ref panelPath);

					if (backgroundBrush != null)
					{
						backgroundBrush.Dispose();
					}

					AppColors.Changed -=
						new MethodInvoker(OnStockPaintObjectsChanged);
				}
			}
			finally
			{
				// Always do this, but after our special disposing tasks.
				base.Dispose(disposing);
			}
		}

		// We need to paint this ourselves.
		SolidBrush backgroundBrush;

		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
			if (disposed)
			{
				return;
			}

			Graphics graphics = pevent.Graphics;

			if (Parent != null)
			{
				backgroundBrush.Color = Parent.BackColor;
			}

			// Fill only four bits, because the rest of the background will be
			// opaque anyway. This keeps flickering to a minimum.
			graphics.FillRectangle(backgroundBrush, 0, 0, curveHeightPlusOne, curveHeightPlusOne);
			graphics.FillRectangle(backgroundBrush, Width - curveHeightPlusOne, 0,
				curveHeightPlusOne, curveHeightPlusOne);
			graphics.FillRectangle(backgroundBrush, 0, Height - curveHeightPlusOne,
				curveHeightPlusOne, curveHeightPlusOne);
			graphics.FillRectangle(backgroundBrush, Width - curveHeightPlusOne,
				Height - curveHeightPlusOne, curveHeightPlusOne, curveHeightPlusOne);

			// Draw the graph edges around us to make our insides.
			graphics.FillPath(AppColors.FlatControl.Basis.SolidBrush, panelPath);

			// Do the RTL colours on the right instead of left.
			if (RightToLeft == RightToLeft.Yes)
			{
				// The clip is saved and later restored, because the fills below must reach outside
				// the area being repainted.
				Region region = graphics.Clip;

				graphics.ResetClip();
				graphics.FillRectangle(AppColors.FlatControl.Basis.SolidBrush, ClientRectangle);
				// Covers the column just left of the client area at x = -1, which the fill above
				// does not reach.
				graphics.FillRectangle(AppColors.FlatControl.Basis.SolidBrush, -1, 0, 1, Height);
				graphics.Clip = region;
			}

			// Keeps BackColor in line with the scheme colour. The designer hides this property, so
			// it cannot be set there.
			BackColor = AppColors.FlatControl.Basis.Color;
		}

		/// <summary>
		/// Left empty on purpose: all drawing happens in OnPaintBackground.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
		}

		// Path we are bounded by.
		GraphicsPath panelPath;

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			Gfx.ReplacePath(ref panelPath,
				Gfx.MakeRoundRectPath(curveHeight, Width, Height));

			MyInvalidate();
		}
	}
}
