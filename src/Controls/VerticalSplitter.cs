namespace SyriFen.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// A bar dragged up and down to share height between the control above it and the control below it;
	/// each keeps the height between the minimum and maximum given for it.
	/// </summary>
	public class VerticalSplitter : Control
	{
		private Control upperControl;
		private int upperMaximum;
		private int upperMinimum;
		private Control lowerControl;
		private int lowerMaximum;
		private int lowerMinimum;
		private int dragStartY;
		private bool dragging;

		public VerticalSplitter() {
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
		}

		public void SetUpperControl(Control control, int maximumHeight, int minimumHeight) {
			this.upperControl = control;
			this.upperMaximum = maximumHeight;
			this.upperMinimum = minimumHeight;
		}

		public void SetLowerControl(Control control, int maximumHeight, int minimumHeight) {
			this.lowerControl = control;
			this.lowerMaximum = maximumHeight;
			this.lowerMinimum = minimumHeight;
		}

		protected override void OnMouseDown(MouseEventArgs e) {
			if(e.Button == MouseButtons.Left) {
				this.dragging = true;
				this.dragStartY = Control.MousePosition.Y;
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e) {
			if(this.dragging) {
				int y = Control.MousePosition.Y;
				this.Move(y - this.dragStartY);
				this.dragStartY = y;
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e) {
			this.dragging = false;
			base.OnMouseUp(e);
		}

		/// <summary>Moves the split by delta pixels as far as both controls' limits allow.</summary>
		private void Move(int delta) {
			if(this.upperControl == null || this.lowerControl == null || delta == 0)
				return;
			delta = Math.Max(delta, this.upperMinimum - this.upperControl.Height);
			delta = Math.Min(delta, this.upperMaximum - this.upperControl.Height);
			delta = Math.Min(delta, this.lowerControl.Height - this.lowerMinimum);
			delta = Math.Max(delta, this.lowerControl.Height - this.lowerMaximum);
			if(delta == 0)
				return;
			this.upperControl.Height += delta;
			this.lowerControl.SetBounds(this.lowerControl.Left, this.lowerControl.Top + delta,
				this.lowerControl.Width, this.lowerControl.Height - delta);
		}
	}
}
