/*
 * Gives shared access to images stored as manifest resources, caching each one per assembly and
 * name. It also offers per-pixel helpers that return new bitmaps: a grayscale-to-alpha mask, an
 * overlay of one bitmap on another, and a recolor of opaque parts. Cached images are handed to
 * every caller, so one caller disposing an image affects the others.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Reflection;

namespace SyriFen.Library
{
	/// <summary>
	/// This class provides access to centralized images
	/// </summary>
	public class Images
	{
		//Keep a hashtable of images as we load them
		static Hashtable m_images = new Hashtable();

		private Images()
		{
			//
			// Make sure this doesn't get instantiated.
			//
		}
		

		/// <summary>
		/// Load and Cache an image from the executing assembly's resources.
		/// </summary>
		/// <param name="name">manifest resource name of the image</param>
		/// <returns></returns>
		public static Image getImage(string name)
        {
            return getImage(Assembly.GetExecutingAssembly(), name);
		}


		/// <summary>
		/// Load and Cache an image from the resources of the given assembly
		/// </summary>
		/// <param name="name">manifest resource name of the image</param>
		/// <returns></returns>
		public static Image getImage(Assembly assembly, string name)
		{
		    // The key joins the assembly's full name and the resource name, so equal resource
		    // names in different assemblies are cached apart.
		    string assemblyName=assembly.FullName+"::"+name;

		    lock(m_images)
		    {
		        Object obj = m_images[assemblyName];
    
		        // A missing resource is stored as null, which fails this test, so it is looked up
		        // again on every call.
		        if ( obj != null )
		        {
		            return (Image)obj;
		        }

                Image img = Gfx.LoadImage(assembly, name);
                m_images[assemblyName] = img;
                return img;
		    }
		}

        public static Image ConvertGrayscaleToAlphaImage(Image img)
        {
            Bitmap bitmap1 = new Bitmap(img);
            Bitmap bitmap2 = new Bitmap(img);

            for ( int i = 0 ; i < bitmap1.Width ; i++ )
            {
                for ( int k = 0 ; k < bitmap1.Height ; k++ )
                {
                    Color pixel = bitmap1.GetPixel(i,k);
                    if ( pixel.A != 0 )
                    {
                        // Visible pixels become black with alpha 255 minus their blue value: white
                        // gives full transparency, black full opacity, and blue 128 gives alpha
                        // 127. Fully transparent pixels keep their copied value.
                        bitmap2.SetPixel( i, k, Color.FromArgb(255-bitmap1.GetPixel(i,k).B,0,0,0));
                    }
                }
            }
            return bitmap2;
        }
        
        public static Image ComposeImages(Bitmap top, Bitmap bottom)
        {
            Bitmap retValue = new Bitmap(bottom);
            if ( top != null && bottom != null)
            {
                for ( int i=0; i < top.Width; i++)
                {
                    for ( int k=0; k<top.Height; k++)
                    {
                        Color c = top.GetPixel(i,k);
                        // Any top pixel with nonzero alpha replaces the bottom pixel outright,
                        // with no blending. top must be no larger than bottom, because SetPixel
                        // throws outside the bitmap.
                        if ( c.A != 0 )
                        {
                            retValue.SetPixel(i,k,c);
                        }
                    }
                }
            }    
            return retValue;
        }

        public static Image ReplaceColor(Image img, Color c)
        {
            if (img == null) 
            {
                return null;
            }

            // First, create the source bitmap containing the values
            Bitmap bitmap = new Bitmap(img);

            for ( int i = 0 ; i < bitmap.Width ; i++ )
            {
                for ( int k = 0 ; k < bitmap.Height ; k++ )
                {
                    Color pixel = bitmap.GetPixel(i, k);
                    // Every non-transparent pixel takes c's red, green and blue and keeps its own
                    // alpha; a null image returns null.
                    if ( pixel.A != 0 )
                    {
                        bitmap.SetPixel(i, k, Color.FromArgb(pixel.A, c.R, c.G, c.B));
                    }
                }
            }
            return bitmap;
        }
    }
}
