/*
 * Holds a window's screen position and size in a serializable form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Library;
using SyriFen.Controls;


namespace SyriFen.YA3.Shutters.ContactShutter
{
	[Serializable]
	internal class ContactInfoWindowSettings
	{
		public Point location;
		public Size size;
	}
}
