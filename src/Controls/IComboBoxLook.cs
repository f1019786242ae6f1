using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriFen.Controls
{
	/// <summary>
	/// Paints the closed face of a ComboBoxPiece: background, drop arrow, focus and border.
	/// </summary>
	public interface IComboBoxLook : IDisposable
	{
		RightToLeft RightToLeft { get; set; }

		void PaintBackground(Graphics g);

		void PaintBorder(Graphics g, bool enabled);

		void PaintFocus(Graphics g, bool border);

		void PaintArrowNormal(Graphics g, bool enabled);

		void PaintArrowSelected(Graphics g, bool erased);

		bool IsDropArrowHit(int x, int y);
	}
}
