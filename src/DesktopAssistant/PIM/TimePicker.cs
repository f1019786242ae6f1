/*
 * A custom-drawn time-of-day editor that holds a TimeSpan and shows hour, minute and second
 * fields, plus an AM/PM field when the culture defines an AM designator. The selected field (area
 * 0 to 3) is changed by arrow keys, mouse wheel, typed digits, clicks, or by holding the drawn
 * up/down arrows, which repeat through a timer. Typed digits build up in edit, which the field
 * getters show until ApplyEdit clears it, and each change goes through OnChanged, which repaints
 * and raises Changed. ComputeTopology measures field widths and positions from the font on load
 * and on every font change, and OnLoad also creates the timer.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using SyriFen.Controls.Library;
using SyriFen.Library;

namespace SyriFen.DesktopAssistant.PIM
{
	public class TimePicker : System.Windows.Forms.UserControl
	{
		#region Members and Properties
		/// <summary>
		/// Left and top inset of the text in pixels; the rounded border and the background fill
		/// also start here.
		/// </summary>
		const int textLeft = 4;
		const int textTop = 4;
		/// <summary>
		/// Width kept for the arrow glyphs at the right edge; OnMouseDown also uses it as the Y
		/// boundary between the up and down arrows.
		/// </summary>
		const int ArrowWidth = 11;

		TimeSpan time = new TimeSpan(0, 0, 0);
		GraphicsPath outerCurve;
		/// <summary>
		/// Digits typed so far into the selected field; while it is not empty, the field shows it
		/// instead of its value.
		/// </summary>
		string edit = String.Empty;

		/// <summary>
		/// Selected field: 0 hour, 1 minute, 2 second, 3 AM/PM.
		/// </summary>
		int area;

		int hourWidth;
		int minuteWidth;
		int secondWidth;
		int colonWidth;
		int ampmWidth;
		int charHeight;

		int hourLocation;
		int minuteLocation;
		int secondLocation;
		int ampmLocation;
		/// <summary>
		/// Captured at construction. An empty AMDesignator means 24-hour display with no AM/PM
		/// field.
		/// </summary>
		DateTimeFormatInfo dateTimeFormat = Thread.CurrentThread.CurrentCulture.DateTimeFormat;
		System.Windows.Forms.Timer timer;

		string hour
		{
			get
			{
				if (area == 0 && edit.Length > 0)
					return edit;
				if (this.dateTimeFormat.AMDesignator.Length != 0)
				{
					// In 12-hour mode both 0 and 12 show as "12"; e.g. 13 shows as 1 and 0 as 12.
					int x = time.Hours % 12;
					return (x <= 0) ? "12" : x.ToString ();
				}
				else
					return time.Hours.ToString ();
			}
		}

		string minute
		{
			get
			{
				if (area == 1 && edit.Length > 0)
					return edit;
				return time.Minutes.ToString ("D2");
			}
		}

		string second
		{
			get
			{
				if (area == 2 && edit.Length > 0)
					return edit;
				return time.Seconds.ToString ("D2");
			}
		}

		string ampm
		{
			get
			{
				// Hours from 12 to 23 count as PM.
				if (time.Hours >= 12)
					return dateTimeFormat.PMDesignator;
				return dateTimeFormat.AMDesignator;
			}
		} 
		#endregion

		#region Helper Functions
		private int MeasureWidth(string str)
		{
			Graphics g = this.CreateGraphics();
			try
			{
				PointF p = new PointF(0.0f, 0.0f);
				// GenericTypographic measures without the usual padding, so adjacent fields line
				// up tightly; the width is rounded up to whole pixels.
				SizeF s = g.MeasureString(str, this.Font, p, StringFormat.GenericTypographic);
				return (int) System.Math.Ceiling (s.Width);
			}
			finally
			{
				g.Dispose ();
			}
		}

		private int MeasureCharHeight()
		{
			Graphics g = this.CreateGraphics();
			try
			{
				PointF p = new PointF(0.0f, 0.0f);
				SizeF s = g.MeasureString(" ", this.Font, p, StringFormat.GenericTypographic);
				return (int) System.Math.Ceiling (s.Height);
			}
			finally
			{
				g.Dispose ();
			}
		}

		/// <summary>
		/// Returns the widest rendering of any value in the range, so a field's slot does not
		/// change width as its digits change.
		/// </summary>
		private int ComputeWidth(string fmt, int from, int to)
		{
			int w = 0;
			for (int i = from; i <= to; i++)
				w = System.Math.Max(MeasureWidth(i.ToString(fmt)), w);
			return w;
		} 
		#endregion

		#region Event Handlers
		private void OnTickUp(object sender, EventArgs e)
		{
			// OnMouseDown starts the timer at 500 ms; the first tick drops the interval to 100 ms,
			// which gives a pause and then fast repeat.
			this.timer.Interval = 100;
			this.ApplyEdit();
			this.DomainUp();
			this.OnChanged ();
		}

		private void OnTickDown(object sender, EventArgs e)
		{
			this.timer.Interval = 100;
			this.ApplyEdit();
			this.DomainDown();
			this.OnChanged ();
		} 
		#endregion

		#region Display Helpers
		/// <summary>
		/// Lays the fields out from left to right, each starting after the previous field's widest
		/// value plus one separator width; the separators are drawn in those gaps.
		/// </summary>
		private void ComputeTopology()
		{
			this.hourWidth = this.ComputeWidth("D", 1, 12);
			this.minuteWidth = this.ComputeWidth("D2", 0, 59);
			this.secondWidth = this.minuteWidth;

			this.colonWidth = this.MeasureWidth(this.dateTimeFormat.TimeSeparator);

			this.ampmWidth = this.MeasureWidth("AM");

			this.hourLocation = textLeft;
			this.minuteLocation = this.hourLocation + this.hourWidth + this.colonWidth;
			this.secondLocation = this.minuteLocation + this.minuteWidth + this.colonWidth;
			this.ampmLocation = this.secondLocation + this.secondWidth + this.colonWidth;

			this.charHeight = this.MeasureCharHeight();
		}

		private Brush GetForeBrush(bool selected)
		{
			// Grey text when disabled; the selected field of a focused control swaps text and
			// background colors to highlight it.
			if (!this.Enabled)
				return Brushes.LightGray;
			else if (selected && this.Focused)
				return AppColors.EditArea.Basis.SolidBrush;
			else
				return AppColors.EditArea.Text.SolidBrush;
		}

		private Brush GetBackBrush(bool selected)
		{
			if (selected && this.Focused)
				return AppColors.EditArea.Text.SolidBrush;
			else
				return AppColors.EditArea.Basis.SolidBrush;
		}

		/// <summary>
		/// Right-aligns the text to x so the numbers sit flush against the following separator; the
		/// background is filled first so the selection highlight covers the text.
		/// </summary>
		private void DrawStringFromRight(Graphics g, string str, int x, bool selected)
		{
			int w = MeasureWidth (str);
			g.FillRectangle(this.GetBackBrush(selected), x - w, textTop, w, this.charHeight);
			g.DrawString(str, this.Font, this.GetForeBrush(selected), x - w, textTop);
		}
		
		private void DrawString(Graphics g, string str, int x, bool selected)
		{
			int w = MeasureWidth (str);
			g.FillRectangle(this.GetBackBrush(selected), x, textTop, w, this.charHeight);
			g.DrawString(str, this.Font, this.GetForeBrush(selected), x, textTop);
		}
		
		/// <summary>
		/// True only when the point is within the horizontal span and inside the single text row.
		/// </summary>
		private bool HitTest(Point pt, int x, int w)
		{
			if (pt.X < x || pt.X >= x + w)
				return false;
			if (pt.Y < textTop || pt.Y >= textTop + this.charHeight)
				return false;
			return true;
		} 
		#endregion

		#region Edit Functions
		/// <summary>
		/// Appends a digit and restarts from that digit if the total would exceed max. Once the
		/// text is as long as max's digits, it is cleared so the next key starts fresh. E.g. max
		/// 12: "1" gives 1 and stays pending, then "2" gives 12 and clears; "1" then "3" makes 13
		/// &gt; 12, so it restarts as 3. Any key that isn't a digit returns false and leaves edit
		/// unchanged.
		/// </summary>
		private bool HandleDigit(char key, int max, out int val)
		{
			if (char.IsDigit(key))
			{
				edit += key.ToString();
				if (int.Parse(edit) > max)
					edit = key.ToString();
				val = int.Parse(edit);
				if (edit.Length >= max.ToString().Length)
					edit = String.Empty;
				return true;
			}
			val = 0;
			return false;
		}
		private void ApplyEdit()
		{
			edit = String.Empty;
		} 
		#endregion

		#region Domain Helpers
		private void DomainUp()
		{
			// Adds a day first and keeps only hours, minutes and seconds afterwards, so stepping
			// wraps within one day and carries between fields; e.g. 23:59:00 plus one minute
			// becomes 1.00:00:00 and then 00:00:00.
			this.time = new TimeSpan (1, this.time.Hours, this.time.Minutes, this.time.Seconds);
			switch (area)
			{
				case 0:
					this.time += new TimeSpan(1, 0, 0); //up the hour
					break;
				case 1:
					this.time += new TimeSpan(0, 1, 0); //up the minute
					break;
				case 2:
					this.time += new TimeSpan(0, 0, 1); //up the second
					break;
				case 3:
					this.time += new TimeSpan(12, 0, 0); //switch AM/PM
					break;
			}
			this.time = new TimeSpan (this.time.Hours, this.time.Minutes, this.time.Seconds);
		}

		private void DomainDown()
		{
			// Same day padding as DomainUp, so stepping down can't go negative: 00:00:00 minus one
			// minute is 1.00:00:00 minus 0:01, which is 23:59:00. Subtracting 12 hours in case 3
			// flips AM and PM.
			this.time = new TimeSpan (1, this.time.Hours, this.time.Minutes, this.time.Seconds);
			switch (area)
			{
				case 0:
					this.time -= new TimeSpan(1, 0, 0); //down the hour
					break;
				case 1:
					this.time -= new TimeSpan(0, 1, 0); //down the minute
					break;
				case 2:
					this.time -= new TimeSpan(0, 0, 1); //down the second
					break;
				case 3:
					this.time -= new TimeSpan(12, 0, 0); //switch AM/PM
					break;
			}
			this.time = new TimeSpan (this.time.Hours, this.time.Minutes, this.time.Seconds);
		} 
		#endregion

		#region Public Interface
		public TimePicker()
		{
			this.Height = 22;
            // Double-buffered user painting avoids flicker, and the height is fixed at 22.
            this.SetStyle(
				ControlStyles.DoubleBuffer, true);
            this.SetStyle(
				ControlStyles.UserPaint, true);
            this.SetStyle(
				ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(
				ControlStyles.ResizeRedraw, true);
            this.SetStyle(
				ControlStyles.SupportsTransparentBackColor, true);

			this.SetStyle(
					ControlStyles.FixedHeight, true);
        }

		public TimeSpan Time
		{
			get { return time; } 
			set
			{
				// Setting the time drops any pending typed digits and repaints, but does not raise
				// Changed.
				this.edit = String.Empty;
				this.time = value;
				this.Invalidate();
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			int w = Width;
			// Without an AM designator, the AM/PM field and its separator are cut from the drawn
			// width, so the border and arrows end after the seconds.
			if (this.dateTimeFormat.AMDesignator.Length == 0) 
				w -= ampmWidth + colonWidth;

			Gfx.ReplacePath (ref outerCurve, Gfx.MakeRoundRectPath(textLeft, w - 1, this.Height - 1));

			// This will ask the graphics object to perform smoothing (anti-aliasing)
            Graphics g = e.Graphics;
			// Only the rounded outline is antialiased; smoothing is switched off again for the
			// flat fill and the text.
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			g.FillPath(AppColors.EditArea.Shadow.SolidBrush, outerCurve);
            g.DrawPath(AppColors.EditArea.DisabledOutline.ThinPen, outerCurve);
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.None;
			g.FillRectangle(AppColors.EditArea.Basis.SolidBrush, 
                new Rectangle(new Point(textLeft, textTop), 
                new Size (w - 6, this.Height - 6)));

			// The number fields are right-aligned to the end of their slots, each separator is
			// right-aligned to the start of the next field, and AM/PM is left-aligned.
			this.DrawStringFromRight(g, hour, hourLocation + hourWidth, area == 0);
			this.DrawStringFromRight(g, dateTimeFormat.TimeSeparator, minuteLocation, false);
			this.DrawStringFromRight(g, minute, minuteLocation + minuteWidth, area == 1);
			this.DrawStringFromRight(g, dateTimeFormat.TimeSeparator, secondLocation, false);
			this.DrawStringFromRight(g, second, secondLocation + secondWidth, area == 2);
			this.DrawString(g, ampm, ampmLocation, area == 3);

			using (GraphicsPath path = Gfx.MakeTriangleUpPath(7, 5))
			{
                // Each arrow is drawn at a translated origin, and the transform is reset so later
                // drawing is not offset.
                g.TranslateTransform(w - ArrowWidth, 5);
				g.FillPath(this.GetForeBrush(false), path);
                g.ResetTransform();
			}

			using (GraphicsPath path = Gfx.MakeTriangleDownPath(6, 4))
			{
                g.TranslateTransform(w - ArrowWidth + 1, 14);
				g.FillPath(this.GetForeBrush(false), path);
                g.ResetTransform();
			}

			base.OnPaint (e);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			int max;
			switch (keyData)
			{
				case Keys.Up:
					this.ApplyEdit();
					this.DomainUp();
					this.OnChanged ();
					return true;
				case Keys.Down:
					this.ApplyEdit();
					this.DomainDown();
					this.OnChanged ();
					return true;
                case Keys.Left: case Keys.Right:
					this.ApplyEdit();
					// Left and Right cycle through 4 fields with AM/PM or 3 without; Left adds max
					// - 1, which is one step back modulo max, so from hour with 4 fields it goes
					// to AM/PM (0 + 3 = 3).
					max = this.dateTimeFormat.AMDesignator.Length != 0 ? 4 : 3;
					area += (keyData == Keys.Left ? max - 1 : 1);
					area %= max;
					this.Invalidate();
					return true;
				default:
					return base.ProcessCmdKey(ref msg, keyData);
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			int val;
			switch (this.area)
			{
				case 0:
					bool use_12 = this.dateTimeFormat.AMDesignator.Length != 0;
					// 12-hour mode keeps the current AM/PM half: at 14:xx, typing 5 gives 14 + 5 -
					// 2 = 17, and typing 12 gives 14 + 0 - 2 = 12, which is noon.
					if (this.HandleDigit(e.KeyChar, use_12 ? 12 : 23, out val))
					{
                        if (use_12) 
                            val = this.time.Hours +  (val % 12) - (this.time.Hours % 12);
						this.time = new TimeSpan(val, this.time.Minutes, this.time.Seconds);
						this.OnChanged ();
					}
					break;
				case 1:
					if (this.HandleDigit(e.KeyChar, 59, out val))
					{
						this.time = new TimeSpan(this.time.Hours, val, this.time.Seconds);
						this.OnChanged ();
					}
					break;
				case 2:
					if (this.HandleDigit(e.KeyChar, 59, out val))
					{
						this.time = new TimeSpan(this.time.Hours, this.time.Minutes, val);
						this.OnChanged ();
					}
					break;
				case 3:
					// A moves the hour into 0–11 and P into 12–23; the minutes and seconds are
					// kept.
					if (e.KeyChar == 'A' || e.KeyChar == 'a')
					{
						this.time = new TimeSpan(this.time.Hours % 12, this.time.Minutes, this.time.Seconds);
						this.OnChanged ();
					}
					if (e.KeyChar == 'P' || e.KeyChar == 'p')
					{
						this.time = new TimeSpan(12 + this.time.Hours % 12, this.time.Minutes, this.time.Seconds);
						this.OnChanged ();
					}
					break;
			}
			base.OnKeyPress(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			this.Invalidate();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			// Losing focus drops pending digits and stops any arrow repeat.
			this.ApplyEdit();
			this.Invalidate();
			this.timer.Stop();
			base.OnLostFocus(e);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// Each wheel event steps the selected field once in the direction of the wheel.
			if (e.Delta > 0)
			{
				this.ApplyEdit();
				this.DomainUp();
				this.OnChanged();
			}
			if (e.Delta < 0)
			{
				this.ApplyEdit();
				this.DomainDown();
				this.OnChanged();
			}
			base.OnMouseWheel (e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			this.ComputeTopology();
			this.Invalidate();
			base.OnFontChanged (e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return;
			// The hit tests use the current cursor position converted to client coordinates, and
			// each field is tested separately.
			Point pt = this.PointToClient (Control.MousePosition);
			if (this.HitTest(pt, hourLocation, hourWidth))
			{
				this.ApplyEdit();
				this.area = 0;
				this.Invalidate();
			}
			if (this.HitTest(pt, minuteLocation, minuteWidth))
			{
				this.ApplyEdit();
				this.area = 1;
				this.Invalidate();
			}
			if (this.HitTest(pt, secondLocation, secondWidth))
			{
				this.ApplyEdit();
				this.area = 2;
				this.Invalidate();
			}

			int w = Width;
			if (this.dateTimeFormat.AMDesignator.Length == 0) 
				w -= ampmWidth + colonWidth;
			else
				if (this.HitTest(pt, ampmLocation, ampmWidth))
				{
					this.ApplyEdit();
					this.area = 3;
					this.Invalidate();
				}

			// The arrow zone starts two pixels left of the arrows and is 10 wide, within the text
			// row. Clicks above ArrowWidth in Y step up; lower ones step down.
			if (this.HitTest(pt, w - ArrowWidth - 2, 10))
			{
				this.timer.Stop();
				this.timer.Interval = 500;
				// Removes both tick handlers so that only the direction just pressed repeats.
				this.timer.Tick -= new EventHandler(this.OnTickUp);
				this.timer.Tick -= new EventHandler(this.OnTickDown);
				if (pt.Y < ArrowWidth)
				{
					this.ApplyEdit();
					this.DomainUp();
					this.OnChanged();
					// One step happens at once, and the timer repeats it while the button is held.
					this.timer.Tick += new EventHandler(this.OnTickUp);
					this.timer.Start();
				}
				else
				{
					this.ApplyEdit();
					this.DomainDown();
					this.OnChanged();
					this.timer.Tick += new EventHandler(this.OnTickDown);
					this.timer.Start();
				}
			}
			base.OnMouseDown (e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Releasing the left button ends the arrow repeat.
			if (e.Button == MouseButtons.Left)
				this.timer.Stop();
			base.OnMouseUp (e);
		}

		protected override void OnLoad(EventArgs e)
		{
			// The layout must be measured before the first paint positions anything; the arrow
			// repeat timer is also created here.
			this.ComputeTopology();
			this.timer = new System.Windows.Forms.Timer();
			base.OnLoad (e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Gfx.DoDispose(outerCurve);
				if (this.timer != null)
					this.timer.Dispose();
			}
			base.Dispose (disposing);
		}

		protected virtual void OnChanged(EventArgs e)
		{
			// Repaints before notifying listeners; derived classes can override this to react to
			// user edits.
			this.Invalidate ();
			if (Changed != null)
				Changed(this, e);
		}

		private void OnChanged()
		{
			this.OnChanged(new EventArgs());
		}

		/// <summary>
		/// Raised after each edit through keys, mouse or timer, but not when Time is set.
		/// </summary>
		public event EventHandler Changed;
		#endregion

		#region Designer
		void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// TimePicker
			// 
			this.Name = "TimePicker";
			this.ResumeLayout(false);
		} 
		#endregion
	}
}
