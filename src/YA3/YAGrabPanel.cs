/*
 * A grab panel that paints its own background in one of two looks, picked on every paint from the
 * surface style: the square style for SilverMetal and the curve style otherwise. OnSizeChanged
 * builds the geometry for both looks (paths, gradient brushes, caption width) first, and the paint
 * methods only fill and draw those cached objects, so a size change must come before the first
 * paint. When AppColors.Changed fires, the color-dependent brushes are rebuilt and the panel
 * repaints. The glass brush is static and shared by every instance. Collapsed hides the children
 * below the caption row and records their layout in four hashtables, which expanding reads to show
 * and refit them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Microsoft.Win32;
using SyriFen.Application;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;
using SyriFen.Framework;
using SyriFen.Library;

namespace SyriFen.YA3 {

	/// <summary>
	/// The designer below removes appearance properties that the panel sets for itself from the
	/// property grid.
	/// </summary>
	[Designer(typeof(YAGrabPanelDesigner))]
	public class YAGrabPanel : GrabPanel {

		/// <summary>
		/// Assigned last in the constructor. The size and paint handlers do nothing while it is
		/// false, because the paths they use are created earlier in that constructor.
		/// </summary>
		readonly bool constructed;
		/// <summary>
		/// Set first in Dispose, so color, size and paint calls that arrive afterwards return
		/// before touching released brushes and paths.
		/// </summary>
		bool disposed;
		/// <summary>
		/// Curve-style paths. ResizeCurveStyle resets and refills them rather than replacing them.
		/// </summary>
		GraphicsPath curveBackgroundPath;
		GraphicsPath innerPanelBorderPath;
		GraphicsPath whiteBackgroundPath;
		GraphicsPath innerPanelFillPath;
		GraphicsPath dropDarkPath;
		/// <summary>
		/// Taken from Size. OnSizeChanged raises a zero value to 1, but OnPaintBackground reassigns
		/// both without that clamp.
		/// </summary>
		int drawWidth;
		int drawHeight;
		Pen tempPen;
		readonly StringFormat displayNameFormat;
		/// <summary>
		/// Caption text rectangle: X comes from DisplayNameX and is scaled by ScaleCore, Y is 8,
		/// height is 18, and ResizeCurveStyle sets the width.
		/// </summary>
		Rectangle displayNameDrawRegion;
		/// <summary>
		/// The blend objects are created lazily and shared by every instance.
		/// </summary>
		static Blend _verticalGradientBlend;
		Brush gradientBackgroundBrush;
		Rectangle gradientBackgroundBrushRect;
		Brush rightSideVertGradientBrush;
		Rectangle rightSideVertGradientBrushRect;
		/// <summary>
		/// Shared by all panels. It is created by the static constructor and replaced whenever the
		/// colors change.
		/// </summary>
		static Brush glassBrush;
		/// <summary>
		/// Width and height at the last brush rebuild. A value of 0 forces the first build.
		/// </summary>
		int lastWidthForSizableBrush;
		int lastHeightForSizableBrush;
		/// <summary>
		/// Bezier x coordinates written by AddBezierCurve.
		/// </summary>
		int x1;
		int x2;
		int x3;
		int x4;
		/// <summary>
		/// Square-style paths in panel coordinates. PaintBackgroundSquareStyle draws them
		/// translated by (8, 25).
		/// </summary>
		GraphicsPath innerBg;
		GraphicsPath innerBgBorder;
		GraphicsPath innerBgDropShadow;
		GraphicsPath outerGreyHilight;
		GraphicsPath outerWhiteHilight;
		GraphicsPath outerDarkGradient;
		Brush verticalGradientBrush;
		Brush diagonalGradientBrush;
		static Blend _diagonalGradientBlend;
		/// <summary>
		/// Set to Width - 15 and Height - 30.
		/// </summary>
		int panelWidth;
		int panelHeight;

		public YAGrabPanel() {
			displayNameFormat = new StringFormat();
			displayNameFormat.FormatFlags = StringFormatFlags.NoWrap;
			displayNameFormat.Trimming = StringTrimming.EllipsisCharacter;
			displayNameFormat.LineAlignment = StringAlignment.Near;
			displayNameDrawRegion = new Rectangle(12, 8, 0, 18);
			curveBackgroundPath = new GraphicsPath();
			innerPanelBorderPath = new GraphicsPath();
			whiteBackgroundPath = new GraphicsPath();
			innerPanelFillPath = new GraphicsPath();
			dropDarkPath = new GraphicsPath();
			gradientBackgroundBrushRect = new Rectangle(0, 0, 0, 1);
			rightSideVertGradientBrushRect = new Rectangle(0, 8, 1, 0);
			Font = AppFonts.BoldTextFont;
			// Instance subscription to a static event. Dispose removes it.
			AppColors.Changed += OnStockPaintObjectsChanged;
			BackColor = AppColors.FlatArea.Basis.Color;
			constructed = true;
			// Runs once constructed is true, so paths and brushes exist before the first paint
			// even if earlier size changes were dropped by the guard.
			OnSizeChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Builds the static brush that PaintBackgroundSquareStyle fills the caption strip with.
		/// </summary>
		static void CreateSharedBrushes() {
			glassBrush = AppColors.Surface.CreateGlassBrush(22, 1.5f);
		}

		/// <summary>
		/// Runs once per type. It subscribes the shared brush to color changes and builds it before
		/// any instance can paint.
		/// </summary>
		static YAGrabPanel() {
			AppColors.Changed += CreateSharedBrushes;
			CreateSharedBrushes();
		}

		/// <summary>
		/// The shadow color holds from 0 to 20% of the brush, ramps to the highlight color between
		/// 20% and 40%, then stays highlight. For example, over a 100 px rectangle the top 20 px
		/// are shadow and everything below 40 px is highlight.
		/// </summary>
		static Blend VerticalGradientBlend {
			get {
				if (_verticalGradientBlend == null) {
					_verticalGradientBlend = new Blend(4);
					_verticalGradientBlend.Positions[0] = 0f;
					_verticalGradientBlend.Positions[1] = 0.2f;
					_verticalGradientBlend.Positions[2] = 0.4f;
					_verticalGradientBlend.Positions[3] = 1f;
					_verticalGradientBlend.Factors[0] = 0f;
					_verticalGradientBlend.Factors[1] = 0f;
					_verticalGradientBlend.Factors[2] = 1f;
					_verticalGradientBlend.Factors[3] = 1f;
				}
				return _verticalGradientBlend;
			}
		}

		#region Mememebers

		/// <summary>
		/// An empty name means no caption text is drawn.
		/// </summary>
		string displayName = ""; // no default value
		bool hasGrabHandleOnLeftSide = true;

		int curveSize = 8;
		/// <summary>
		/// topHeight is the y where the curved band meets the content edge. topOffset is the y
		/// where the curve reaches the top.
		/// </summary>
		readonly int topHeight = 25;
		readonly int topOffset = 2;

		#endregion

		#region Properties

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Localizable(true)]
		[Description("The Label (Name) that will be displayed on the panel")]
		public string DisplayName {
			get { return displayName; }
			set {
				// Refresh repaints immediately, so the caption updates.
				displayName = value;
				Refresh();
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Whether the grab panel has the dotted call (representing a grab handle) down the left hand edge.")]
		public bool HasGrabHandleOnLeftSide {
			get { return hasGrabHandleOnLeftSide; }
			set {
				hasGrabHandleOnLeftSide = value;
				Refresh();
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Whether the grab panel has the dotted call (representing a grab handle) down the left hand edge.")]
		public int DisplayNameX {
			// Horizontal position in pixels of the caption text.
			get { return displayNameDrawRegion.X; }
			set {
				displayNameDrawRegion.X = value;
				Refresh();
			}
		}

		#endregion

		#region Private Methods

		[OneWay]
		private void OnStockPaintObjectsChanged() {
			// Rebuilds every color-dependent brush from the current AppColors, takes sizes from
			// Width, Height and the cached rectangles, then repaints.
			try {
				if (disposed)
					return;

				Gfx.ReplaceBrush(ref gradientBackgroundBrush,
					AppColors.Surface.CreateGradientBrush(gradientBackgroundBrushRect, 0f));

				Gfx.ReplaceBrush(ref verticalGradientBrush,
					new LinearGradientBrush(new Rectangle(0, 10, 1, Height - 15),
					AppColors.Surface.Shadow.Color,
					AppColors.Surface.Highlight.Color,
					90f, false));
				(verticalGradientBrush as LinearGradientBrush).Blend = VerticalGradientBlend;

				Gfx.ReplaceBrush(ref diagonalGradientBrush,
					new LinearGradientBrush(new Rectangle(0, 0, Width + 1, Height + 1),
					AppColors.Surface.Shadow.Color,
					AppColors.Surface.Highlight.Color,
					45f, true));
				(diagonalGradientBrush as LinearGradientBrush).Blend = DiagonalGradientBlend;

				Gfx.ReplaceBrush(ref rightSideVertGradientBrush,
					new LinearGradientBrush(rightSideVertGradientBrushRect,
					AppColors.Surface.Shadow.Color,
					AppColors.Surface.Highlight.Color,
					90f, false));

				Gfx.ReplaceBrush(ref glassBrush,
					AppColors.Surface.CreateGlassBrush(22, 1.5f));

				this.BackColor = AppColors.FlatArea.Basis.Color;

				Refresh();
			} catch (Exception ex) {
				// Logs and rethrows, so the failure still reaches whoever raised the color change.
				Log.LogError("YAGrabPanel", "OnStockPaintObjectsChanged", ex);
				throw;
			}
		}

		/// <summary>
		/// Writes x1 to x4 and adds an S-curve from (x1, topHeight) to (x4, topOffset). The control
		/// points share one x, which gives flat tangents at both ends. Example: with drawWidth 300,
		/// x4 = 230, x2 = x3 = 170 and x1 = 132, so the curve runs from (132, 25) to (230, 2). The
		/// offsets shift a copy for the inner border and fill.
		/// </summary>
		private void AddBezierCurve(GraphicsPath path, int xOffset, int yOffset) {
			x4 = drawWidth - 70;
			x3 = x4 - 60;
			x2 = x4 - 60;
			x1 = x4 - 98;
			path.AddBezier(x1 + xOffset, topHeight + yOffset, x2 + xOffset, topHeight + yOffset, x3 + xOffset, topOffset + yOffset, x4 + xOffset, topOffset + yOffset);
		}

		private void ResizeCurveStyle() {
			// A rebuild happens on the first call or when the width has moved more than 5 px. The
			// rectangle is 5 px wider than drawn. Example: built at 300 gives a width of 305; a
			// resize to 304 keeps the brush, and one to 306 rebuilds it.
			if (lastWidthForSizableBrush == 0 || Math.Abs(drawWidth - lastWidthForSizableBrush) > 5) {
				lastWidthForSizableBrush = drawWidth;
				gradientBackgroundBrushRect.Width = drawWidth + 5;
				Gfx.ReplaceBrush(ref gradientBackgroundBrush,
					AppColors.Surface.CreateGradientBrush(gradientBackgroundBrushRect, 0f));
			}

			// Same 5 px rule for the right-side bar. Its rectangle height follows drawHeight.
			if (lastHeightForSizableBrush == 0 || Math.Abs(drawHeight - lastHeightForSizableBrush) > 5) {
				lastHeightForSizableBrush = drawHeight;
				rightSideVertGradientBrushRect.Height = drawHeight;
				Gfx.ReplaceBrush(ref rightSideVertGradientBrush,
					new LinearGradientBrush(rightSideVertGradientBrushRect,
					AppColors.Surface.Shadow.Color,
					AppColors.Surface.Highlight.Color,
					90f, false));
				(rightSideVertGradientBrush as LinearGradientBrush).Blend = VerticalGradientBlend;
			}

			// Below 50 px the corner shrinks by one pixel for each pixel of height lost. Example:
			// a height of 45 gives 3, and any height of 43 or less is clamped to 1.
			if (drawHeight >= 50)
				curveSize = 8;
			else {
				curveSize = 8 - (50 - drawHeight);
				if (curveSize < 1)
					curveSize = 1;
			}

			curveBackgroundPath.Reset();
			curveBackgroundPath.AddArc(7, drawHeight >= 50 ? topHeight : topHeight + 1, curveSize, curveSize, 180, 90);
			AddBezierCurve(curveBackgroundPath, 0, 0);
			// Top-right corner and right edge close the shadow band above the content area.
			curveBackgroundPath.AddArc(drawWidth - 16, topOffset, 8, 8, 270, 90);
			curveBackgroundPath.AddLine(drawWidth - 8, topOffset + 8 + 1, drawWidth - 8, drawHeight >= 50 ? topHeight + 3 : topHeight);
			curveBackgroundPath.CloseFigure();

			whiteBackgroundPath.Reset();
			// Tall panels get a bottom strip with rounded corners at both ends. Short ones get a
			// square left end.
			if (drawHeight >= 50) {
				whiteBackgroundPath.AddArc(7, drawHeight - 14, 8, 8, 90, 90);
				whiteBackgroundPath.AddLine(7, drawHeight - 14, drawWidth - 8, drawHeight - 14);
				whiteBackgroundPath.AddArc(drawWidth - 16, drawHeight - 14, 8, 8, 0, 90);
			} else {
				whiteBackgroundPath.AddLine(7, drawHeight - 7, 7, drawHeight - 8);
				whiteBackgroundPath.AddLine(7, drawHeight - 8, drawWidth - 10, drawHeight - 8);
				whiteBackgroundPath.AddLine(drawWidth - 10, drawHeight - 8, drawWidth - 10, drawHeight - 15);
				whiteBackgroundPath.AddArc(drawWidth - 16, drawHeight - 14, 8, 8, 0, 90);
			}
			whiteBackgroundPath.CloseFigure();

			if (drawHeight >= 50)
				curveSize = 8;
			else {
				curveSize = 8 - (50 - drawHeight);
				if (curveSize < 1)
					curveSize = 1;
			}

			innerPanelBorderPath.Reset();
			dropDarkPath.Reset();
			innerPanelBorderPath.AddArc(9, drawHeight >= 50 ? drawHeight - 17 : topHeight + 1, curveSize, curveSize, 90, 90);
			innerPanelBorderPath.AddArc(9, topHeight + 2, curveSize, curveSize, 180, 90);

			AddBezierCurve(innerPanelBorderPath, 2, 2);
			innerPanelBorderPath.AddArc(drawWidth - 18, topOffset + 2, 8, 8, 270, 90);

			// The outline is copied before the bottom-right arc is added, so the drop shadow
			// follows only the left, top and curved edges.
			dropDarkPath.AddPath(innerPanelBorderPath, false);

			innerPanelBorderPath.AddArc(drawWidth - 18, drawHeight - 17, 8, 8, 0, 90);
			innerPanelBorderPath.CloseFigure();

			// Adds the right edge. Only tall panels also get a left vertical edge for the shadow.
			dropDarkPath.AddLine(drawWidth - 10, 16, drawWidth - 10, drawHeight >= 50 ? topHeight + 8 : drawHeight - 10);
			if (drawHeight >= 50)
				dropDarkPath.AddLine(16, topHeight + 8, 16, drawHeight - 9);
			dropDarkPath.CloseFigure();

			// Fill inside the border, with the curve shifted by (5, 6) so the outline stays
			// visible.
			innerPanelFillPath.Reset();
			innerPanelFillPath.AddArc(13, topHeight + 6, 6, 6, 180, 90);
			AddBezierCurve(innerPanelFillPath, 5, 6);
			innerPanelFillPath.AddLine(drawWidth - 10, topOffset + 6, drawWidth - 10, 13);
			innerPanelFillPath.AddArc(drawWidth - 16, drawHeight - 15, 6, 6, 0, 90);
			if (drawHeight >= 50) {
				innerPanelFillPath.AddLine(13, drawHeight - 9, 13, drawHeight - 10);
			}
			innerPanelFillPath.CloseFigure();

			// Example: a width of 300 leaves 136 px for the caption, which is trimmed with an
			// ellipsis.
			displayNameDrawRegion.Width = drawWidth - 164;
		}

		/// <summary>
		/// Each step paints over the earlier ones, in this order: gradient, highlights, shadow
		/// band, drop shadow, fill, border, edges, caption.
		/// </summary>
		private void PaintBackgroundCurveStyle(PaintEventArgs pevent) {
			Graphics g = pevent.Graphics;

			g.FillRectangle(gradientBackgroundBrush, 0, 0, drawWidth, drawHeight);
			g.FillRectangle(AppColors.Surface.Highlight.SolidBrush, 6, topHeight + 4, 2, drawHeight - 50);
			g.FillPath(AppColors.Surface.Highlight.SolidBrush, whiteBackgroundPath);
			// Smoothing is on for curved shapes and off for straight fills and lines, which keeps
			// them pixel-sharp.
			g.SmoothingMode = SmoothingMode.AntiAlias;
			g.FillPath(AppColors.Surface.Shadow.SolidBrush, curveBackgroundPath);
			g.FillRectangle(rightSideVertGradientBrush, drawWidth - 10, 11, 2, drawHeight - 21);
			g.SmoothingMode = SmoothingMode.None;
			g.FillPath(AppColors.FlatArea.Shadow.SolidBrush, dropDarkPath);
			g.SmoothingMode = SmoothingMode.AntiAlias;

			// Under 47 px the fill is clipped to the right 190 px and to above drawHeight - 9.
			// Example: at 300 x 40 the clip is x 110 to 300, y 0 to 31.
			if (drawHeight < 47) {
				Region oldClip = g.Clip;
				g.Clip = new Region(new Rectangle(drawWidth - 190, 0, 190, drawHeight - 9));
				g.FillPath(AppColors.FlatArea.Basis.SolidBrush, innerPanelFillPath);
				Region r2 = g.Clip;
				// Restores the caller's clip before the border and edges are drawn.
				g.Clip = oldClip;
				if (r2 != null)
					r2.Dispose();
			} else
				g.FillPath(AppColors.FlatArea.Basis.SolidBrush, innerPanelFillPath);

			g.DrawPath(AppColors.FlatArea.Outline.ThinPen, innerPanelBorderPath);
			g.SmoothingMode = SmoothingMode.None;
			g.DrawLine(AppColors.Surface.Highlight.ThinPen, 1, 0, 1, drawHeight);
			g.DrawLine(AppColors.Surface.Shadow.ThinPen, drawWidth - 2, 0, drawWidth - 2, drawHeight);
			// The dotted handle runs from y 8 to drawHeight - 5, and only on panels taller than 12
			// px.
			if (hasGrabHandleOnLeftSide && drawHeight > 12)
				g.DrawLine(AppColors.Surface.Shadow.LooselyDottedPen, 4, 8, 4, drawHeight - 5);
			g.DrawLine(Pens.Black, 0, 0, 0, drawHeight - 1);
			g.DrawLine(Pens.Black, drawWidth - 1, 0, drawWidth - 1, drawHeight - 1);

			if (displayName.Length != 0) {
				g.DrawString(displayName, Font, AppColors.Surface.Text.SolidBrush, displayNameDrawRegion, displayNameFormat);
			}
		}

		/// <summary>
		/// Covers 65% of the color change by 35% of the distance, then the rest more slowly.
		/// </summary>
		static Blend DiagonalGradientBlend {
			get {
				if (_diagonalGradientBlend == null) {
					_diagonalGradientBlend = new Blend(3);
					_diagonalGradientBlend.Positions[0] = 0f;
					_diagonalGradientBlend.Positions[1] = 0.35f;
					_diagonalGradientBlend.Positions[2] = 1f;
					_diagonalGradientBlend.Factors[0] = 0f;
					_diagonalGradientBlend.Factors[1] = 0.65f;
					_diagonalGradientBlend.Factors[2] = 1f;
				}
				return _diagonalGradientBlend;
			}
		}

		/// <summary>
		/// Both guards are needed: size changes can arrive before the constructor finishes, and
		/// resizes can arrive during teardown.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e) {
			if (disposed) return;
			if (!constructed) return;
			base.OnSizeChanged(e);

			drawWidth = Size.Width;
			drawHeight = Size.Height;

			if (drawWidth == 0)
				drawWidth = 1;
			if (drawHeight == 0)
				drawHeight = 1;

			// With no area, the earlier geometry is kept rather than rebuilt.
			if (Width <= 0 || Height <= 0)
				return;

			// Both looks are rebuilt whatever the current style, so a style change takes effect at
			// the next paint without a resize.
			ResizeSquareStyle();
			ResizeCurveStyle();
		}

		private void ResizeSquareStyle() {
			if (lastWidthForSizableBrush == 0 || Math.Abs(drawWidth - lastWidthForSizableBrush) > 5) {
				lastWidthForSizableBrush = drawWidth;
				gradientBackgroundBrushRect.Width = drawWidth + 5;
				Gfx.ReplaceBrush(ref gradientBackgroundBrush,
					AppColors.Surface.CreateGradientBrush(gradientBackgroundBrushRect, 0f));
			}

			// Example: 300 x 200 gives a 285 x 170 panel that, drawn at (8, 25), spans x 8 to 293
			// and y 25 to 195.
			panelWidth = Width - 15;
			panelHeight = Height - 30;

			GraphicsPath pp = new GraphicsPath();

			pp.AddArc(6, 6, 6, 6, 180, 90);
			pp.AddLine(10, 6, panelWidth - 3, 6);
			pp.AddArc(panelWidth - 9, panelHeight - 9, 6, 6, 0, 90);
			pp.AddLine(6, panelHeight - 3, 6, panelHeight - 5);

			// Each path is built fresh and swapped into its field through Gfx.ReplacePath.
			Gfx.ReplacePath(ref innerBg, pp);

			pp = new GraphicsPath();
			pp.AddArc(2, panelHeight - 10, 8, 8, 90, 90);
			pp.AddArc(2, 2, 8, 8, 180, 90);
			pp.AddArc(panelWidth - 10, 2, 8, 8, 270, 90);

			Gfx.ReplacePath(ref innerBgDropShadow, pp);

			pp = new GraphicsPath();
			pp.AddArc(0, 1, 8, 8, 180, 90);
			pp.AddLine(6, 1, panelWidth - 8, 1);
			pp.AddArc(panelWidth - 9, 1, 8, 8, 270, 90);
			pp.AddLine(panelWidth - 1, 4, panelWidth - 1, panelHeight - 10);

			Gfx.ReplacePath(ref outerGreyHilight, pp);

			pp = new GraphicsPath();
			pp.AddLine(1, 6, 1, panelHeight - 6);
			pp.AddArc(0, panelHeight - 10, 8, 8, 90, 90);
			pp.AddLine(6, panelHeight - 1, panelWidth - 6, panelHeight - 1);
			pp.AddArc(panelWidth - 10, panelHeight - 10, 8, 8, 0, 90);

			Gfx.ReplacePath(ref outerWhiteHilight, pp);

			pp = new GraphicsPath();
			pp.AddArc(2, 2, 8, 8, 180, 90);
			pp.AddArc(panelWidth - 11, 2, 8, 8, 270, 90);
			pp.AddArc(panelWidth - 11, panelHeight - 11, 8, 8, 0, 90);
			pp.AddArc(2, panelHeight - 11, 8, 8, 90, 90);
			pp.CloseFigure();

			Gfx.ReplacePath(ref innerBgBorder, pp);

			pp = new GraphicsPath();
			pp.AddArc(0, 0, 10, 10, 180, 90);
			pp.AddArc(panelWidth - 11, 0, 10, 10, 270, 90);
			pp.AddArc(panelWidth - 11, panelHeight - 11, 10, 10, 0, 90);
			pp.AddArc(0, panelHeight - 11, 10, 10, 90, 90);
			pp.CloseFigure();

			Gfx.ReplacePath(ref outerDarkGradient, pp);

			Gfx.ReplaceBrush(ref verticalGradientBrush,
				new LinearGradientBrush(new Rectangle(0, 10, 1, Math.Max(1, panelHeight - 15)),
				AppColors.Surface.Shadow.Color,
				AppColors.Surface.Highlight.Color,
				90f, false));
			(verticalGradientBrush as LinearGradientBrush).Blend = VerticalGradientBlend;

			Gfx.ReplaceBrush(ref verticalGradientBrush,
				new LinearGradientBrush(new Rectangle(0, 10, 1, Math.Max(1, panelHeight - 15)),
				AppColors.Surface.Shadow.Color,
				AppColors.Surface.Highlight.Color,
				90f, false));
			(verticalGradientBrush as LinearGradientBrush).Blend = VerticalGradientBlend;

			Gfx.ReplaceBrush(ref diagonalGradientBrush,
				new LinearGradientBrush(new Rectangle(0, 0, panelWidth, Math.Max(1, panelHeight)),
				AppColors.Surface.Shadow.Color,
				AppColors.Surface.Highlight.Color,
				45f, true));
			(diagonalGradientBrush as LinearGradientBrush).Blend = DiagonalGradientBlend;
		}

		/// <summary>
		/// The form's font scaling moves the buttons on the caption, so the caption moves with
		/// them and stays beside the grab button.
		/// </summary>
		protected override void ScaleCore(float dx, float dy) {
			base.ScaleCore(dx, dy);
			// Example: X 12 with dx 1.25 becomes 15.
			displayNameDrawRegion.X = (int)Math.Round(displayNameDrawRegion.X * dx);
			// The room a control hidden by a collapse leaves in the panel scales with it.
			foreach (Control c in new ArrayList(controlToMargin.Keys)) {
				Size margin = (Size)controlToMargin[c];
				// Example: a margin of (10, 20) with dx = dy = 1.5 becomes (15, 30).
				controlToMargin[c] = new Size((int)Math.Round(margin.Width * dx), (int)Math.Round(margin.Height * dy));
			}
		}

		/// <summary>
		/// The base is not called. The chosen style method paints the whole area itself.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent) {
			if (disposed) return;
			if (!constructed) return;

			drawWidth = Size.Width;
			drawHeight = Size.Height;

			// The style is read on every paint, so switching surface style only needs a repaint.
			if (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.SilverMetal) {
				PaintBackgroundSquareStyle(pevent);
			} else {
				PaintBackgroundCurveStyle(pevent);
			}
		}

		private void PaintBackgroundSquareStyle(PaintEventArgs pevent) {
			Graphics g = pevent.Graphics;

			g.FillRectangle(gradientBackgroundBrush, 0, 0, drawWidth, drawHeight);

			// Moves the origin to (8, 25), so the panel-coordinate paths land below the caption
			// row.
			g.TranslateTransform(8, 25);

			// Panels 50 px or shorter get only a shadow line over a highlight line as a separator.
			if (Height > 50) {
				g.SmoothingMode = SmoothingMode.None;
				g.DrawPath(AppColors.Surface.Highlight.MediumPen, outerWhiteHilight);
				g.SmoothingMode = SmoothingMode.AntiAlias;

				g.DrawPath(AppColors.Surface.Shadow.MediumPen, outerGreyHilight);

				g.FillRectangle(verticalGradientBrush, panelWidth - 2, 12, 2, panelHeight - 18);

				g.SmoothingMode = SmoothingMode.None;
				g.FillPath(AppColors.FlatArea.Shadow.SolidBrush, innerBgDropShadow);
				g.SmoothingMode = SmoothingMode.AntiAlias;

				g.FillPath(AppColors.FlatArea.Basis.SolidBrush, innerBg);
				g.DrawPath(AppColors.FlatArea.Outline.ThinPen, innerBgBorder);
			} else {
				g.DrawLine(AppColors.Surface.Shadow.ThinPen, 0, 1, panelWidth, 1);
				g.DrawLine(AppColors.Surface.Highlight.ThinPen, 0, 2, panelWidth, 2);
			}

			// Back to control coordinates for the edge lines. The translation is undone rather than
			// reset, so a transform the caller set stays (Mono paints a transparent child's
			// background through its parent with one, so a reset drew this caption into the child).
			g.TranslateTransform(-8, -25);

			// tempPen only ever holds stock pens, which this class does not dispose.
			tempPen = AppColors.Surface.Highlight.ThinPen;
			g.DrawLine(tempPen, 1, 0, 1, drawHeight);
			tempPen = AppColors.Surface.Shadow.ThinPen;
			g.DrawLine(tempPen, drawWidth - 2, 0, drawWidth - 2, drawHeight);
			if (hasGrabHandleOnLeftSide && drawHeight > 12)
				g.DrawLine(AppColors.Surface.Shadow.LooselyDottedPen, 4, 8, 4, drawHeight - 5);
			tempPen = Pens.Black;
			g.DrawLine(tempPen, 0, 0, 0, drawHeight - 1);
			g.DrawLine(tempPen, drawWidth - 1, 0, drawWidth - 1, drawHeight - 1);

			const int leftMarg = 10;
			const int rightMarg = 10;
			// Caption strip 22 px high from x 10 to Width - 10. Example: at a width of 300 it
			// covers x 10 to 290.
			g.FillRectangle(glassBrush, new Rectangle(leftMarg, 3, Width - leftMarg - rightMarg, 22));

			// Bevel lines around the strip: shadow on the top and left outer edges, highlight just
			// inside them.
			g.DrawLine(AppColors.Surface.Highlight.ThinPen, leftMarg, 3 + 0, Width - rightMarg, 3 + 0);
			g.DrawLine(AppColors.Surface.Shadow.ThinPen, leftMarg, 2 + 0, Width - rightMarg, 2 + 0);
			g.DrawLine(AppColors.Surface.Highlight.ThinPen, leftMarg + 1, 4 + 0, leftMarg + 1, 25);
			g.DrawLine(AppColors.Surface.Highlight.ThinPen, Width - rightMarg, 3 + 0, Width - rightMarg, 26);

			g.DrawLine(AppColors.Surface.Shadow.ThinPen, leftMarg, 3 + 0, leftMarg, 26);
			g.DrawLine(AppColors.Surface.Shadow.ThinPen, Width - rightMarg - 1, 4 + 0, Width - rightMarg - 1, 25);

			if (displayName.Length != 0) {
				g.DrawString(displayName, Font, AppColors.Surface.Text.SolidBrush, displayNameDrawRegion, displayNameFormat);
			}
		}

		protected override void OnRightToLeftChanged(EventArgs e) {
			// The format is shared by both paint styles. It is updated before the base call so any
			// repaint it triggers uses the new direction.
			if (RightToLeft == RightToLeft.Yes) {
				displayNameFormat.Alignment = StringAlignment.Far;
				displayNameFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
			} else {
				displayNameFormat.Alignment = StringAlignment.Near;
				displayNameFormat.FormatFlags &= ~StringFormatFlags.DirectionRightToLeft;
			}

			base.OnRightToLeftChanged(e);
		}

		/// <summary>
		/// Keyed by child control. Collapsing fills them and expanding clears all four together.
		/// The keys of controlToAnchorState drive expanding, and ScaleCore scales controlToMargin.
		/// </summary>
		private readonly Hashtable controlToAnchorState = new Hashtable();
		private readonly Hashtable controlToDockState = new Hashtable();
		private readonly Hashtable controlToPosition = new Hashtable();
		private readonly Hashtable controlToMargin = new Hashtable();

		/// <summary>
		/// Hides every child below y = 37, so only the caption row stays visible, and records its
		/// anchor, dock, location and the room it leaves at the right and bottom.
		/// </summary>
		private void DoCollapseOptimizations() {
			foreach (Control c in Controls) {
				// A child's Visible reads false while the panel itself is hidden, so in that case
				// every low child is recorded. A child hidden while the panel is visible is left
				// alone.
				if (c.Top > 37 && (c.Visible || !Visible)) {
					controlToAnchorState[c] = c.Anchor;
					controlToDockState[c] = c.Dock;
					controlToPosition[c] = c.Location;
					// Example: in a 300 x 200 client area, a child whose right edge is 290 and
					// bottom is 180 gets a margin of (10, 20).
					controlToMargin[c] = new Size(ClientSize.Width - c.Right, ClientSize.Height - c.Bottom);
					c.Visible = false;
				}
			}
		}

		private void UndoCollapseOptimizations() {
			foreach (Control c in controlToAnchorState.Keys) {
				// Every recorded child is shown again.
				c.Visible = true;
				// Mono lays out no hidden control: one hidden while the panel changed size (the
				// main window scales its docked panels to its font as it first shows) keeps its
				// old bounds, so it is fitted again to the room it left at the right and bottom.
				if (c.Anchor == (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)) {
					Size margin = (Size)controlToMargin[c];
					// Only children anchored on all four sides are resized. Example: a 400 x 250
					// client area, a child at (10, 40) and a margin of (10, 20) give a size of 380
					// x 190.
					c.Size = new Size(ClientSize.Width - c.Left - margin.Width, ClientSize.Height - c.Top - margin.Height);
				}
			}

			// Clearing lets the next collapse start fresh and leaves ScaleCore nothing to scale
			// while expanded.
			controlToAnchorState.Clear();
			controlToDockState.Clear();
			controlToPosition.Clear();
			controlToMargin.Clear();
		}

		/// <summary>
		/// true hides the children below the caption row, and false shows the recorded ones again.
		/// </summary>
		public void Collapsed(bool collapsed, int curParentWidth) {
			if (collapsed) DoCollapseOptimizations();
			else UndoCollapseOptimizations();
		}

		protected override void Dispose(bool disposing) {
			// Set before anything is released, so handlers arriving during teardown return early.
			// Only per-instance objects are disposed; the static glass brush and blends stay
			// shared.
			disposed = true;

			if (disposing) {
				Gfx.DoDispose(displayNameFormat);
				Gfx.DisposePath(ref curveBackgroundPath);
				Gfx.DisposePath(ref innerPanelBorderPath);
				Gfx.DisposePath(ref whiteBackgroundPath);
				Gfx.DisposePath(ref innerPanelFillPath);
				Gfx.DisposePath(ref dropDarkPath);
				Gfx.DisposeBrush(ref gradientBackgroundBrush);
				Gfx.DisposeBrush(ref rightSideVertGradientBrush);
				Gfx.DisposeBrush(ref verticalGradientBrush);
				Gfx.DisposeBrush(ref diagonalGradientBrush);

				// The static event would otherwise keep a reference to this panel.
				AppColors.Changed -= OnStockPaintObjectsChanged;
			}

			base.Dispose(disposing);
		}

		#endregion
	}

	#region YAGrabPanelDesigner

	/// <summary>
	/// ParentControlDesigner lets the panel hold child controls at design time. Font and BackColor
	/// are set by the panel itself, in the constructor and on color changes.
	/// </summary>
	public class YAGrabPanelDesigner : ParentControlDesigner {
		protected override void PostFilterProperties(IDictionary properties) {
			properties.Remove("BackColor");
			properties.Remove("BackgroundImage");
			properties.Remove("BorderStyle");
			properties.Remove("Font");
			properties.Remove("ForeColor");
		}
	}

	#endregion
}
