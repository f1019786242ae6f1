using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriFen.Library
{
	/// <summary>
	/// Follows the mouse over the controls it is subscribed to and reports each move of a drag,
	/// between a press and its release, with the distance the pointer went on the screen since the
	/// last one, so a drag can move or resize the form even while the control moves under the
	/// pointer.
	/// </summary>
	public class MouseCapturer
	{
		public event MouseEventHandler MouseDown;
		public event MouseEventHandler MouseUp;
		public event MouseMoveEventHandler MouseMove;
		public event EventHandler DoubleCick;

		private Point lastPosition;
		private bool pressed;

		public void subscribe(Control control)
		{
			control.MouseDown += new MouseEventHandler(OnMouseDown);
			control.MouseUp += new MouseEventHandler(OnMouseUp);
			control.MouseMove += new MouseEventHandler(OnMouseMove);
		}

		public void unsubscribe(Control control)
		{
			control.MouseDown -= new MouseEventHandler(OnMouseDown);
			control.MouseUp -= new MouseEventHandler(OnMouseUp);
			control.MouseMove -= new MouseEventHandler(OnMouseMove);
		}

		private void OnMouseDown(object sender, MouseEventArgs args)
		{
			lastPosition = Control.MousePosition;
			pressed = true;
			if (args.Clicks == 2 && DoubleCick != null)
			{
				DoubleCick(sender, EventArgs.Empty);
				return;
			}
			if (MouseDown != null)
			{
				MouseDown(sender, args);
			}
		}

		private void OnMouseUp(object sender, MouseEventArgs args)
		{
			pressed = false;
			if (MouseUp != null)
			{
				MouseUp(sender, args);
			}
		}

		private void OnMouseMove(object sender, MouseEventArgs args)
		{
			if (!pressed || args.Button == MouseButtons.None)
				return;
			Point position = Control.MousePosition;
			int dx = position.X - lastPosition.X;
			int dy = position.Y - lastPosition.Y;
			lastPosition = position;
			if (MouseMove != null)
			{
				MouseMove(sender, args, dx, dy);
			}
		}
	}
}
