/*
 * Static drawing helpers for Windows Forms code. They keep a control on its screen, dispose or
 * swap GDI+ objects held in caller variables, and load images and icons from assembly resources.
 * They also build triangle and rounded-rectangle GraphicsPath outlines and produce recolored or
 * inverted copies of images. Gfx keeps no state, so its members can be called in any order.
 * HiPerfTimer is a separate stopwatch on the Win32 performance counter: Start and Stop record raw
 * counter readings, and Duration divides their difference by the frequency read in the
 * constructor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing.Text;


namespace SyriFen.Library
{
	public class Gfx
	{
		private Gfx()
		{
			//
			// Make sure this doesn't get instantiated.
			//
		}

        //
        // Makes sure the control falls within the screen derived from the control location
        // and not 100% within the screen, and a user supplied point
        //
        public static void ForceLocationOnScreen(Control c, int rightBuffer, int bottomBuffer, Point newLocation)
        {
            // Get screen containing this control
            Rectangle r = Screen.GetWorkingArea(c.Location);
             
            // Relocation happens only when the control is judged off screen. That is when its left
            // edge is at or past the working area's right edge minus rightBuffer, its top is at or
            // past the bottom minus bottomBuffer, or it lies at least three quarters of its own
            // size left of or above zero. For a 200-pixel-wide control, c.Left + 200 <= 50 holds
            // once Left is -150 or less. A control that passes every test is left where it is.
            if ( (c.Left >= r.X + r.Width - rightBuffer) || 
                (c.Top >= r.Y + r.Height - bottomBuffer) ||  
                (c.Left + c.Width <= c.Width/4) ||
                (c.Top + c.Height <= c.Height/4)
                )
            {
                // The requested point is tested against the same working area r, which was taken
                // from the control's current location. It is rejected if it falls within the right
                // or bottom buffer, or if it would put the control wholly left of or above zero.
                if ( (newLocation.X >= r.X+r.Width - rightBuffer) || 
                    (newLocation.Y >= r.Y + r.Height - bottomBuffer) ||
                    (newLocation.X + c.Width <= 0) ||
                    (newLocation.Y + c.Height <= 0)
                    )
                {
                    // When the requested point is rejected too, the control falls back to the
                    // coordinate origin.
                    c.Location = new Point(0, 0);
                }
                else
                {
                    c.Location = newLocation;
                }
            }
        }
        
        //
        // Makes sure the control falls within the screen derived from the control location
        // and not 100% within the screen, and a user supplied point
        // This version puts it in the upper left corner of the screen
        //
        public static void ForceLocationOnScreen(Control c, int rightBuffer, int bottomBuffer)
        {
            // The right and bottom buffers stay separate here; only the target point is fixed.
            ForceLocationOnScreen(c, rightBuffer, bottomBuffer, new Point(0,0));
        }
        
        //
        // Makes sure the control falls within the screen derived from the control location
        // and not 100% within the screen, and a user supplied point
        //
        public static void ForceLocationOnScreen(Control c, int rightBottomBuffer, Point newLocation)
        {
            // One buffer value serves both the right-edge and the bottom-edge test.
            ForceLocationOnScreen(c, rightBottomBuffer, rightBottomBuffer, newLocation);
        }

        //
        // Makes sure the control falls within the screen derived from the control location
        // and not 100% within the screen, and a user supplied point
        // This version puts it in the upper left corner of the screen
        //
        public static void ForceLocationOnScreen(Control c, int rightBottomBuffer)
        {
            ForceLocationOnScreen(c, rightBottomBuffer, rightBottomBuffer, new Point(0,0));
        }

        //
        // Disposes of and sets a brush to null
        //
        public static void DisposeBrush(ref Brush disposable)
        {
            // Taking the variable by ref lets the helper clear the caller's field, so a second
            // call on the same field finds null and disposes nothing twice.
            if (disposable != null) disposable.Dispose();
            disposable = null;
        }

        //
        // Disposes of and sets a pen to null
        //
        public static void DisposePen(ref Pen disposable)
        {
            if (disposable != null) disposable.Dispose();
            disposable = null;
        }

        //
        // Disposes of and sets a path to null
        //
        public static void DisposePath(ref GraphicsPath disposable)
        {
            if (disposable != null) disposable.Dispose();
            disposable = null;
        }

        /// <summary>
        /// Disposes any object that implements IDisposable; null and non-disposable objects are
        /// ignored, and the caller's reference is not cleared.
        /// </summary>
        public static void DoDispose(Object o)
        {
            IDisposable Idisp = o as IDisposable;
            if (Idisp != null) Idisp.Dispose();
        }

        public static void ReplaceRegion(ref Region disposable, Region newObj)
        {
            // The old object is disposed before the new one is stored, and null is accepted for
            // either argument. Passing the same instance as both arguments disposes it and then
            // stores it.
            if (disposable != null) disposable.Dispose();
            disposable = newObj;
        }

        public static void ReplaceImage(ref Image disposable, Image newObj)
        {
            if (disposable != null) disposable.Dispose();
            disposable = newObj;
        }

        public static void ReplaceBrush(ref Brush disposable, Brush newObj)
        {
            if (disposable != null) disposable.Dispose();
            disposable = newObj;
        }

        public static void ReplacePen(ref Pen disposable, Pen newObj)
        {
            if (disposable != null) disposable.Dispose();
            disposable = newObj;
        }

        public static void ReplacePath(ref GraphicsPath disposable, GraphicsPath newObj)
        {
            if (disposable != null) disposable.Dispose();
            disposable = newObj;
        }

        public static Image LoadImage(Assembly assembly, string name)
        {
            // GetManifestResourceStream gives null for an unknown resource name, which is passed
            // on as a null image instead of an exception.
            Stream resStream = assembly.GetManifestResourceStream(name);

            if (resStream == null)
            {
                return null;
            }

            // The stream is not closed here, because GDI+ needs the stream behind Image.FromStream
            // to stay open while the image is in use.
            return Image.FromStream(resStream);
        }

        public static Icon LoadIcon(Assembly assembly, string name)
        {
            Stream resStream = assembly.GetManifestResourceStream(name);
            return new Icon(resStream);
        }

        /// <summary>
        /// Create a Left Triangle Path
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static GraphicsPath MakeTriangleLeftPath(int width, int height)
        {
            // Sizes become last-pixel coordinates so the outline fits inside a width by height
            // area. For width 10 and height 9 the points below are (0,4), (9,0) and (9,8), a
            // triangle pointing left.
            --width;
            --height;
            GraphicsPath myPath = new GraphicsPath();

            Point[] points = new Point[] {
                new Point(0, height/2),
                new Point(width, 0),
                new Point(width, height)
                };
            // AddLines joins the points in order, and CloseFigure adds the edge from the last
            // point back to the first.
            myPath.AddLines(points);
            myPath.CloseFigure();

            return myPath;
        }

        // <summary>
        /// Create a Right Triangle Path
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static GraphicsPath MakeTriangleRightPath(int width, int height)
        {
            // The tip sits on the right edge at half height, and the base runs down the left edge
            // at x = 0.
            --width;
            --height;
            GraphicsPath myPath = new GraphicsPath();

            Point[] points = new Point[] {
                         new Point(width, height/2),
                         new Point(0, 0),
                         new Point(0, height)
                         };
            myPath.AddLines(points);
            myPath.CloseFigure();

            return myPath;
        }

        // <summary>
        /// Create an Up Triangle Path
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static GraphicsPath MakeTriangleUpPath(int width, int height)
        {
            // The tip sits at the middle of the top edge and the base along the bottom; for width
            // 11 the tip x is 10 / 2 = 5.
            --width;
            --height;
            GraphicsPath myPath = new GraphicsPath();

            Point[] points = new Point[] {
                         new Point(width/2, 0),
                         new Point(0, height),
                         new Point(width, height)
                         };
            myPath.AddLines(points);
            myPath.CloseFigure();

            return myPath;
        }

        // <summary>
        /// Create a Down Triangle Path
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static GraphicsPath MakeTriangleDownPath(int width, int height)
        {
            // The tip sits at the middle of the bottom edge and the base along the top at y = 0.
            --width;
            --height;
            GraphicsPath myPath = new GraphicsPath();

            Point[] points = new Point[] {
                         new Point(width/2, height),
                         new Point(0, 0),
                         new Point(width, 0)
                         };
            myPath.AddLines(points);
            myPath.CloseFigure();

            return myPath;
        }

		/// <summary>
		/// Create a rounded rectangle path
		/// </summary>
		/// <param name="curveHeight"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <returns></returns>
		public static GraphicsPath MakeRoundRectPath(int curveHeight, int width, int height)
		{
			// halfCurve keeps the corner radius as passed in; curveHeight is then doubled to the
			// diameter that AddArc's bounding square needs.
			int halfCurve = curveHeight;

			curveHeight *= 2;
			// After subtracting the diameter, width and height become the offsets of the right and
			// bottom corner squares. For curveHeight 3, width 20 and height 10 this gives diameter
			// 6, width 14 and height 4. The upper-right arc box then spans x 14 to 20, and the
			// right side runs at x = 20 from y = 3 to y = 7.
			width -= curveHeight;
			height -= curveHeight;

			// path
			GraphicsPath myPath = new GraphicsPath();

			// upper left
			myPath.AddArc(0, 0, curveHeight, curveHeight, 180, 90);

			// Radii below 5 get the plain outline. The top edge is the automatic join between the
			// first two arcs, and the left edge comes from CloseFigure. Larger radii shift the
			// right and bottom arcs by one pixel and add one-pixel lines beside them.
			if (halfCurve < 5)
			{
				// upper right
				myPath.AddArc(width, 0, curveHeight, curveHeight, 270, 90);

				// right side
				myPath.AddLine(width + curveHeight, halfCurve, width + curveHeight, height + halfCurve);

				// lower right
				myPath.AddArc(width, height, curveHeight, curveHeight, 0, 90);

				// lower left
				myPath.AddLine(width + halfCurve, height + curveHeight, halfCurve, height + curveHeight);

				// left side
				myPath.AddArc(0, height, curveHeight, curveHeight, 90, 90);
			}
			else
			{
				// add some fudge factors to make gap between the round parts and the filled parts

				// upper right
				myPath.AddLine(width + halfCurve, 0, width + halfCurve, 1);
				// With radius 5 and a width of 30 passed in, the one-pixel line above sits at x =
				// 25 and this arc box starts at x = 19.
				myPath.AddArc(width - 1, 0, curveHeight, curveHeight, 270, 90);

				// right side
				myPath.AddLine(width + curveHeight, halfCurve, width + curveHeight, height + halfCurve);

				// lower right
				myPath.AddArc(width - 1, height - 1, curveHeight, curveHeight, 0, 90);
				// A one-pixel vertical step down to the bottom edge matches the upward shift of
				// the lower-right arc box.
				myPath.AddLine(width + halfCurve, height + curveHeight - 1, width + halfCurve, height + curveHeight);

				// lower left
				myPath.AddLine(width + halfCurve, height + curveHeight, halfCurve, height + curveHeight);

				// left side
				myPath.AddArc(0, height - 1, curveHeight, curveHeight, 90, 90);
			}

			// Closing the figure draws the left edge from the end of the lower-left arc back to
			// the start of the upper-left arc.
			myPath.CloseFigure();

			return myPath;
		}
		

		/// <summary>
		/// Create a rounded rectangle path
		/// </summary>
		/// <param name="curveHeight"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="width"></param>
		/// <param name="height"></param>
		/// <returns></returns>
		public static GraphicsPath MakeRoundRectPath(int curveHeight, int x, int y, int width, int height)
		{
			// This is the same construction as the three-argument overload with every coordinate
			// offset by x and y, so both overloads must change together to keep matching shapes.
			int halfCurve = curveHeight;

			curveHeight *= 2;
			width -= curveHeight;
			height -= curveHeight;

			// path
			GraphicsPath myPath = new GraphicsPath();

			// upper left
			myPath.AddArc(x, y, curveHeight, curveHeight, 180, 90);

			if (halfCurve < 5)
			{
				// upper right
				myPath.AddArc(x + width, y, curveHeight, curveHeight, 270, 90);

				// right side
				myPath.AddLine(x + width + curveHeight, y + halfCurve, x + width + curveHeight, y + height + halfCurve);

				// lower right
				myPath.AddArc(x + width, y + height, curveHeight, curveHeight, 0, 90);

				// lower left
				myPath.AddLine(x + width + halfCurve, y + height + curveHeight, x + halfCurve, y + height + curveHeight);

				// left side
				myPath.AddArc(x, y + height, curveHeight, curveHeight, 90, 90);
			}
			else
			{
				// add some fudge factors to make gap between the round parts and the filled parts

				// upper right
				myPath.AddLine(x + width + halfCurve, y, x + width + halfCurve, y + 1);
				myPath.AddArc(x + width - 1, y, curveHeight, curveHeight, 270, 90);

				// right side
				myPath.AddLine(x + width + curveHeight, y + halfCurve, x + width + curveHeight, y + height + halfCurve);

				// lower right
				myPath.AddArc(x + width - 1, y + height - 1, curveHeight, curveHeight, 0, 90);
				myPath.AddLine(x + width + halfCurve, y + height + curveHeight - 1, x + width + halfCurve, y + height + curveHeight);

				// lower left
				myPath.AddLine(x + width + halfCurve, y + height + curveHeight, x + halfCurve, y + height + curveHeight);

				// left side
				myPath.AddArc(x, y + height - 1, curveHeight, curveHeight, 90, 90);
			}

			myPath.CloseFigure();

			return myPath;
		}
		
		/// <summary>
		/// Replace a color in an image
		/// </summary>
		/// <param name="img"></param>
		/// <param name="originalColor"></param>
		/// <param name="newColor"></param>
		/// <returns></returns>
		public static Image ReplaceColor(Image img, Color originalColor, Color newColor)
		{
			// new Bitmap(img) makes a fresh copy, so the caller's image is not changed and the
			// returned bitmap is new.
			Bitmap bitmap = new Bitmap(img);

			for( int i = 0 ; i < bitmap.Width ; i++ )
			{
				for( int k = 0 ; k < bitmap.Height ; k++ )
				{
					Color pixel = bitmap.GetPixel(i, k);
					// Only red, green and blue are compared, so a pixel matches at any alpha.
					if( pixel.R == originalColor.R &&
						pixel.G == originalColor.G &&
						pixel.B == originalColor.B )
					{
						// The pixel keeps its own alpha and takes newColor's red, green and blue;
						// newColor's alpha is ignored.
						bitmap.SetPixel(i, k, Color.FromArgb(pixel.A, newColor));
					}
				}
			}		
			return bitmap;
		}

		/// <summary>
		/// Create an image that is an inversion of the original image
		/// </summary>
		/// <param name="img"></param>
		/// <returns></returns>
		public static Image InvertImage(Image img)
		{
			// The result is built by two ColorMatrix passes, each drawn into a new bitmap of the
			// source size.
			Bitmap bitmapTemp = new Bitmap( img.Width, img.Height );
			System.Drawing.Imaging.ImageAttributes ia = new System.Drawing.Imaging.ImageAttributes( );
			System.Drawing.Imaging.ColorMatrix cm = new System.Drawing.Imaging.ColorMatrix( );

			// The first pass maps each red, green and blue value v, on GDI+'s 0 to 1 scale, to
			// 0.99 v + 0.04 through the translation row, and leaves alpha unchanged. For example,
			// 0.5 becomes 0.535.
			cm.Matrix00 = cm.Matrix11 = cm.Matrix22 = 0.99F;
			cm.Matrix33 = cm.Matrix44 = 1.0F;
			cm.Matrix40 = cm.Matrix41 = cm.Matrix42 = 0.04F;
			ia.SetColorMatrix( cm );
			Graphics grTemp = Graphics.FromImage( bitmapTemp );
			grTemp.DrawImage( img,
				new Rectangle( 0, 0, img.Width, img.Height ),
				0, 0, img.Width, img.Height,
				GraphicsUnit.Pixel, ia );

			Bitmap retBitmap = new Bitmap( img.Width, img.Height );
			Graphics retGr = Graphics.FromImage( retBitmap );

			// A fresh identity matrix with the red, green and blue diagonal set to -1 and no
			// translation; setting it on the same ImageAttributes replaces the first matrix.
			cm = new System.Drawing.Imaging.ColorMatrix( );
			cm.Matrix00 = cm.Matrix11 = cm.Matrix22 = -1.0F;
			ia.SetColorMatrix( cm );

			retGr.DrawImage( bitmapTemp,
				new Rectangle( 0, 0, bitmapTemp.Width, bitmapTemp.Height ),
				0, 0, bitmapTemp.Width, bitmapTemp.Height,
				GraphicsUnit.Pixel, ia );

			return retBitmap;
		}


		
    }

    //
    // This class provides the same functionality as System.Diagnostics.Stopwatch
    // but allows me to specify that the .Net Framework 1.1 is required.
    //
    public class HiPerfTimer
    {
        /// <summary>
        /// These are raw counter readings, not times; they become seconds only when divided by
        /// freq.
        /// </summary>
        private long startTime, stopTime;
        /// <summary>
        /// Counter ticks per second, filled by the constructor and refreshed each time Frequency is
        /// read.
        /// </summary>
        private long freq;
        /// <summary>
        /// True between Start and Stop, and it decides which formula Duration uses.
        /// </summary>
        private bool started;

        // Call the native functions exposed by the Win32 API
        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceCounter(out long lpPerformanceCount);

        [DllImport("Kernel32.dll")]
        private static extern bool QueryPerformanceFrequency(out long lpFrequency);

        // Constructor
        public HiPerfTimer()
        {
            startTime = 0;
            stopTime = 0;
            freq = 0;
            // A false return means no performance counter is available, so construction fails
            // rather than leaving freq at zero for Duration to divide by.
            if (QueryPerformanceFrequency(out freq) == false)
            {
                // high-performance counter not supported

                throw new Win32Exception();
            }
        }

        // Start the timer
        public long Start()
        {
            started=true;
            QueryPerformanceCounter(out startTime);

            return startTime;
        }

        // Stop the timer
        public long Stop()
        {
            started = false;
            QueryPerformanceCounter(out stopTime);

            return stopTime;
        }

        public bool Started
        {
            get{return started;}
        }

        // Returns the duration of the timer (in seconds)
        public double Duration
        {
            // While stopped, the value stays at the last Start-to-Stop span; before any Start both
            // readings are zero and the result is 0.
            get
            {
                // if the timer is currently started then 
                // return the duration since start
                if(Started)
                {
                    long currentTime=0;
                    QueryPerformanceCounter(out currentTime);

                    // Elapsed seconds are ticks divided by ticks per second: with freq 10,000,000
                    // and a difference of 25,000,000 ticks, Duration is 2.5.
                    return (double)(currentTime - startTime) / (double) freq;
                }
                else
                {
                    // timer is currently stopped, so return the
                    // recorded duration
                    return (double)(stopTime - startTime)/(double)freq;
                }
            }
        }

        public long Frequency
        {
            get
            {
                // Re-queries the counter rate on every read and stores it back into freq, which
                // Duration also uses.
                QueryPerformanceFrequency(out freq);
                return freq;
            }
        }
    }
}
