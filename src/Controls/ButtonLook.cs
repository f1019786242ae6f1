/*
 * Abstract painting strategy for buttons. Subclasses draw the text, the pressed, enabled and focus
 * states, and rebuild their cached geometry whenever Size is assigned.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriFen.Controls
{

	/// <summary>
	/// Class that determines the look of the button.
	/// </summary>
	public abstract class ButtonLook : IDisposable
	{
		private Size m_size;

		public abstract void Paint( Graphics g, string text, Font font, bool pressed, bool enabled );
		public abstract void PaintFocus( Graphics g, Font f );
		protected abstract void SizeChanged();
		public abstract void Dispose();

		public Size Size
		{
			get { return m_size; }
			set
			{
				m_size = value;
				// This runs on every assignment, even one that repeats the same size.
				SizeChanged();
			}
		}
		
		public abstract void SetNoWrap();
		public abstract RightToLeft RightToLeft { get; set; }
	}

}
