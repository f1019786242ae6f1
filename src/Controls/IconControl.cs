/*
 * Shows one of two images depending on On, drawn unscaled at the top-left corner. When an AppColor
 * is set, each image is recolored, the on image with the text color and the off image with the
 * disabled-outline color, and then combined with the overlay image. These composite copies are
 * drawn in preference to the originals. Setting Color, setting the overlay or a Changed event from
 * the color rebuilds the composites.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SyriFen.Controls.Library;

namespace SyriFen.Controls
{
	public class IconControl : Control
	{
		#region Members

		private bool m_on = true;
		private Image m_image_on;
		private Image m_image_off;

		private Image coloredImageOn;
		private Image coloredImageOff;
		private Image overlayImage;

		private AppColor color;


		#endregion

		#region Properties

		public bool On
		{
			get { return m_on; }
			set
			{
				if( m_on != value )
				{
					m_on = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// This image is bitmap ANDED with the control image. Used to create holes for board background images etc.
		/// </summary>
		public Image OverlayImage
		{
			set
			{
				overlayImage = value;
				// Re-assigning the current color rebuilds both composites so they pick up the new
				// overlay.
				Color = color;
			}
		}

		public Image OffImage
		{
			get { return m_image_off; }
			set
			{
				// The old composite is disposed before it is replaced, and a new one is built only
				// when both an image and a color are present.
				if( coloredImageOff != null )
				{
					coloredImageOff.Dispose();
					coloredImageOff = null;
				}
				this.m_image_off = value;
				if( m_image_off != null && this.color != null )
				{
					coloredImageOff = GetCompositeImage( m_image_off, this.color.DisabledOutline.Color );
				}
				Invalidate();
			}
		}

		public Image OnImage
		{
			get { return m_image_on; }
			set
			{
				if( coloredImageOn != null )
				{
					coloredImageOn.Dispose();
					coloredImageOn = null;
				}
				this.m_image_on = value;
				if( m_image_on != null && this.color != null )
				{
					coloredImageOn = GetCompositeImage( m_image_on, this.color.Text.Color );
				}
				Invalidate();
			}
		}

		/// <summary>
		/// Recolors the image, then composes it with the overlay; the as-casts give null for
		/// anything that is not a Bitmap.
		/// </summary>
		private Image GetCompositeImage( Image image, Color color )
		{
			Bitmap colored = SyriFen.Library.Images.ReplaceColor( image, color ) as Bitmap;

			return SyriFen.Library.Images.ComposeImages( this.overlayImage as Bitmap, colored );
		}

		public AppColor Color
		{
			get { return color; }
			set
			{
				if( color != null )
				{
					// Unsubscribes from the old color so its changes no longer rebuild this
					// control's images.
					color.Changed -= new EventHandler( OnColorChanged );
				}

				this.color = value;

				if( color == null )
				{
					coloredImageOn = null;
					coloredImageOff = null;
				}
				else
				{
					if( m_image_on != null  )
					{
						if( coloredImageOn != null )
							coloredImageOn.Dispose();
						coloredImageOn = GetCompositeImage( m_image_on, color.Text.Color );
					}

					if( m_image_off != null )
					{
						if( coloredImageOff != null )
							coloredImageOff.Dispose();
						coloredImageOff = GetCompositeImage( m_image_off, color.DisabledOutline.Color );
					}

					color.Changed += new EventHandler( OnColorChanged );
				}
				
				Invalidate();
			}
		}

		/// <summary>
		/// Rebuilds the composites from the originals; the control is not invalidated here, so the
		/// new images appear at the next repaint.
		/// </summary>
		private void OnColorChanged( object sender, EventArgs e )
		{
			if( m_image_on != null  )
			{
				if( coloredImageOn != null )
					coloredImageOn.Dispose();
				coloredImageOn = GetCompositeImage( m_image_on, color.Text.Color );
			}

			if( m_image_off != null )
			{
				if( coloredImageOff != null )
					coloredImageOff.Dispose();
				coloredImageOff = GetCompositeImage( m_image_off, color.DisabledOutline.Color );
			}
		}
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="System.Windows.Forms.Control"/> class.
		/// </summary>
		public IconControl()
		{
			SetStyle( ControlStyles.DoubleBuffer, true );
			SetStyle( ControlStyles.UserPaint, true );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( ControlStyles.SupportsTransparentBackColor, true );

			// Problem with Provisions. Get focus if you don't expressly set TabStop to false
			this.TabStop = false;
		}

		#endregion
		#region Control Code

		protected override void OnPaint( PaintEventArgs pe )
		{
			Graphics g = pe.Graphics;

			Image image;
			if( this.m_on )
			{
				// Falls back to the original image when no composite exists, for example before a
				// color has been set.
				image = this.coloredImageOn ?? this.m_image_on;
			}
			else
			{
				image = this.coloredImageOff ?? this.m_image_off;
			}

			if( image != null )
			{
				g.DrawImageUnscaled( image, 0, 0 );
			}
			base.OnPaint( pe );
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// The control disposes the original images as well as the composites, and it
				// unhooks the color; the finally block makes sure base disposal runs even if one
				// of these steps throws.
				if (disposing)
				{
					if (m_image_off != null)
					{
						m_image_off.Dispose();
						m_image_off = null;
					}
					if (m_image_on != null)
					{
						m_image_on.Dispose();
						m_image_on = null;
					}
					if (coloredImageOn != null)
					{
						coloredImageOn.Dispose();
						coloredImageOn = null;
					}
					if (coloredImageOff != null)
					{
						coloredImageOff.Dispose();
						coloredImageOff = null;
					}
					if (color != null)
					{
						color.Changed -= new EventHandler(OnColorChanged);
						color = null;
					}
				}
			}
			finally
			{
				base.Dispose( disposing );
			}
		}
		#endregion
	}
}
