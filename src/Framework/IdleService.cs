using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using SyriFen.BootStrapper;
using SyriFen.Library;

namespace SyriFen.Framework
{
	/// <summary>
	/// Watches the user's keyboard and mouse input. When there has been none for TimeToIdle,
	/// UserIdle is fired; at the next input UserActive is fired. Nothing is fired while the
	/// service is not Enabled.
	/// </summary>
	[Bootable( BootableType.Service )]
	public class IdleService : StandardService, IBootable, IMessageFilter
	{
		private const int CheckInterval = 1000;

		private const int WM_KEYDOWN = 0x0100;
		private const int WM_SYSKEYDOWN = 0x0104;
		private const int WM_MOUSEMOVE = 0x0200;
		private const int WM_LBUTTONDOWN = 0x0201;
		private const int WM_RBUTTONDOWN = 0x0204;
		private const int WM_MBUTTONDOWN = 0x0207;
		private const int WM_MOUSEWHEEL = 0x020A;

		[StructLayout( LayoutKind.Sequential )]
		private struct LASTINPUTINFO
		{
			public int cbSize;
			public int dwTime;
		}

		[DllImport( "user32.dll" )]
		private static extern bool GetLastInputInfo( ref LASTINPUTINFO plii );

		public event EventHandler UserIdle;
		public event EventHandler UserActive;

		private static IdleService instance;

		private TimeSpan timeToIdle = new TimeSpan( 0, 10, 0 );
		private bool enabled;
		private bool idle;
		private Timer timer;

		// Where the system's last input time cannot be read (no user32), the input to this
		// program's windows is counted instead.
		private bool systemInputUnavailable;
		private int lastInputTick = System.Environment.TickCount;

		private IdleService()
		{
		}

		public static IdleService Instance
		{
			get
			{
				lock ( typeof( IdleService ) )
				{
					if ( instance == null )
					{
						instance = new IdleService();
					}
					return instance;
				}
			}
		}

		/// <summary>
		/// How long the user must give no input before UserIdle is fired.
		/// </summary>
		public TimeSpan TimeToIdle
		{
			get
			{
				lock ( this )
				{
					return timeToIdle;
				}
			}
			set
			{
				lock ( this )
				{
					timeToIdle = value;
				}
			}
		}

		public bool Enabled
		{
			get
			{
				lock ( this )
				{
					return enabled;
				}
			}
			set
			{
				lock ( this )
				{
					enabled = value;
					idle = false;
				}
			}
		}

		private void OnTimerTick( object sender, EventArgs e )
		{
			EventHandler handler = null;
			lock ( this )
			{
				if ( !enabled )
				{
					return;
				}
				bool nowIdle = GetIdleTime() >= timeToIdle;
				if ( nowIdle != idle )
				{
					idle = nowIdle;
					handler = idle ? UserIdle : UserActive;
				}
			}
			if ( handler != null )
			{
				Events.Fire( handler, this, EventArgs.Empty );
			}
		}

		private TimeSpan GetIdleTime()
		{
			if ( !systemInputUnavailable )
			{
				try
				{
					LASTINPUTINFO info = new LASTINPUTINFO();
					info.cbSize = Marshal.SizeOf( info );
					if ( GetLastInputInfo( ref info ) )
					{
						return TimeSpan.FromMilliseconds( unchecked( ( uint ) ( System.Environment.TickCount - info.dwTime ) ) );
					}
				}
				catch ( DllNotFoundException )
				{
					systemInputUnavailable = true;
				}
				catch ( EntryPointNotFoundException )
				{
					systemInputUnavailable = true;
				}
			}
			return TimeSpan.FromMilliseconds( unchecked( ( uint ) ( System.Environment.TickCount - lastInputTick ) ) );
		}

		#region IMessageFilter Members

		bool IMessageFilter.PreFilterMessage( ref Message m )
		{
			switch ( m.Msg )
			{
				case WM_KEYDOWN:
				case WM_SYSKEYDOWN:
				case WM_MOUSEMOVE:
				case WM_LBUTTONDOWN:
				case WM_RBUTTONDOWN:
				case WM_MBUTTONDOWN:
				case WM_MOUSEWHEEL:
					lastInputTick = System.Environment.TickCount;
					break;
			}
			return false;
		}

		#endregion

		#region IBootable Members

		string IBootable.ID
		{
			get { return "Idle Service"; }
		}

		/// <summary>
		/// Runs on the main UI thread (the boot thread), so the timer ticks and the input filter
		/// run there too.
		/// </summary>
		void IBootable.Initialize()
		{
			lock ( this )
			{
				if ( !started )
				{
					System.Windows.Forms.Application.AddMessageFilter( this );
					timer = new Timer();
					timer.Interval = CheckInterval;
					timer.Tick += new EventHandler( OnTimerTick );
					timer.Start();
					App.ServiceRegistry.Add( GetType().FullName, this );
					started = true;
				}
			}
		}

		void IBootable.Shutdown()
		{
			lock ( this )
			{
				if ( started )
				{
					App.ServiceRegistry.Remove( GetType().FullName );
					timer.Stop();
					timer.Dispose();
					timer = null;
					System.Windows.Forms.Application.RemoveMessageFilter( this );
					started = false;
				}
			}
		}

		#endregion
	}
}
