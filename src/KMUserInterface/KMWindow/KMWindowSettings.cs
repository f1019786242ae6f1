/*
 * Holds a window's location and size as public fields in a class marked serializable.
 */
using System;
using System.Windows.Forms;
using System.Drawing;


namespace SyriFen.KMUserInterface.KMWindow
{

	[Serializable]
	internal class KMWindowSettings
	{
		public System.Drawing.Point location;
		public System.Drawing.Size size;
		public KMWindowSettings()
		{
		}
	}
}
