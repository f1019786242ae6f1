using System.ComponentModel;
using System.Drawing;

using SyriFen.Controls;

namespace SyriFen.YA3.ConfigurationWindow
{
	public class HidActionButton : ButtonControl
	{
		/// <summary>
		/// Pens are shared by all instances and created lazily on first paint; they are never
		/// disposed here.
		/// </summary>
		private static Pen redPen;
		private static Pen greenPen;
		private HidActionButtonDisplayMode displayMode;

		private static Pen RedPen
		{
			get
			{
				if (redPen == null)
				{
					redPen = new Pen(Color.Red, 4);
					redPen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
				}

				return redPen;
			}
		}

		private static Pen GreenPen
		{
			get
			{
				if (greenPen == null)
				{
					greenPen = new Pen(Color.Green, 4);
					greenPen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
				}

				return greenPen;
			}
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public HidActionButton()
		{
			InitializeComponent();
		}

		[System.ComponentModel.Browsable(true)]
		public HidActionButtonDisplayMode DisplayMode
		{
			get
			{
				return this.displayMode;
			}
			set
			{
				displayMode = value;
				// Refresh repaints immediately rather than waiting for a queued paint, so the
				// frame changes at once.
				this.Refresh();
			}
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs pevent)
		{
			// The frame is drawn after the base paint so it sits on top.
			base.OnPaint(pevent);

			if (this.displayMode == HidActionButtonDisplayMode.Standard)
			{
				return;
			}

			// Any mode other than Standard and Red draws green.
			Pen pen = (this.displayMode == HidActionButtonDisplayMode.Red)?RedPen:GreenPen;
			Rectangle rect = this.ClientRectangle;
			// Shrinking by 3 on each side keeps the 4-pixel pen, which straddles the path by 2,
			// inside the client area; e.g. a 100x30 button gives a frame at 3,3 sized 94x24.
			rect.Inflate(-3, -3);
			pevent.Graphics.DrawRectangle(pen, rect);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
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
	}
}
