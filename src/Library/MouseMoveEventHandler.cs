using System.Windows.Forms;

namespace SyriFen.Library
{
	/// <summary>
	/// A mouse move, with how far the pointer went on the screen since the last one.
	/// </summary>
	public delegate void MouseMoveEventHandler(object sender, MouseEventArgs args, int dx, int dy);
}
