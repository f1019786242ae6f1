/*
 * Menu item that swaps its Image between two stored images as its checked state changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace SyriFen.Controls
{
	public class CheckedImageToolStripMenuItem : ToolStripMenuItem
	{
		public CheckedImageToolStripMenuItem()
		{}

		private Image uncheckedImage;

		public Image UncheckedImage
		{
			get { return uncheckedImage; }
			set 
			{
				uncheckedImage = value;
				// A newly set image shows at once only when no image is shown yet and the checked
				// state matches. Otherwise it appears at the next check change.
				if ( this.Image == null && !this.Checked )
				{
					this.Image = uncheckedImage;
				}
			}
		}
		
		private Image checkedImage;

		public Image CheckedImage
		{
			get { return checkedImage; }
			set
			{
				checkedImage = value;
				if ( this.Image == null && this.Checked )
				{
					this.Image = checkedImage;
				}
			}
		}

		protected override void OnCheckedChanged(EventArgs e)
		{
			// The image is swapped before the event is raised, so handlers see the new image. A
			// null stored image clears the image.
			this.Image = Checked ? checkedImage : uncheckedImage;
			base.OnCheckedChanged(e);
		}
	}
}
