namespace SyriFen.Power
{
	using System;
	using System.Windows.Forms;

	using SyriFen.Application;

	/// <summary>
	/// A hidden window that receives the system's power broadcasts (suspend, resume) and logs
	/// them.
	/// </summary>
	public class PowerMessageReceiver : NativeWindow
	{
		private const int WM_POWERBROADCAST = 0x0218;

		/// <summary>
		/// Creates the window; false when it cannot be created.
		/// </summary>
		public bool Initialize()
		{
			try
			{
				CreateParams cp = new CreateParams();
				cp.Caption = GetType().Name;
				CreateHandle(cp);
				return Handle != IntPtr.Zero;
			}
			catch (Exception e)
			{
				Log.LogError("PowerMessageReceiver", "Could not create the power message window", e);
				return false;
			}
		}

		/// <summary>
		/// Lets the window go. Mono's X11 driver cannot destroy a window that belongs to no control
		/// (it takes every window it destroys for a control's), so the window ends with the process.
		/// </summary>
		public void Close()
		{
			if (Handle != IntPtr.Zero)
			{
				ReleaseHandle();
			}
		}

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_POWERBROADCAST)
			{
				Log.LogInfo("PowerMessageReceiver", "Power broadcast " + m.WParam.ToInt32());
			}
			base.WndProc(ref m);
		}
	}
}
