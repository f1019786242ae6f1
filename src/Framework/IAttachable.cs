using System.Drawing;

namespace SyriFen.Framework
{
	/// <summary>
	/// A window that an IAttachSite places along its border.
	/// </summary>
	public interface IAttachable
	{
		bool Visible { get; set; }

		int Width { get; }

		int Height { get; }

		Point Location { get; set; }
	}
}
