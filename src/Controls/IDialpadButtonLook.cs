using System.Drawing;

namespace SyriFen.Controls
{
	/// <summary>
	/// Paints a dial-pad key, pressed or not.
	/// </summary>
	public interface IDialpadButtonLook
	{
		void Paint(Graphics graphics, bool pressed);
	}
}
