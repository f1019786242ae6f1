using System;

namespace SyriFen.Research.MiTaiClassLib
{
	public unsafe partial class MiTaiCommStatus
	{
		// Kept here so the switch library's callback is not collected while it is registered.
		private static SXEventCallback s_callback;

		/// <summary>
		/// Initializes the switch library once for the process and registers the event callback,
		/// which hands each event to the MiTai that opened the connection. trace asks the library to
		/// trace the events. Calls after the first return 0 and change nothing.
		/// </summary>
		public int Initialize(bool trace)
		{
			try
			{
				System.Threading.Monitor.Enter(this);

				if (m_bInitialized)
					return 0;
				s_callback = new SXEventCallback(OnSwitchEvent);
				int ret = Module1.SXInitialize(2006, s_callback, 2007, trace ? 1 : 0, 0);
				if (0 == ret)
					m_bInitialized = true;
				return ret;
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		/// <summary>
		/// Events for a connection that is no longer in the map are dropped.
		/// </summary>
		private static void OnSwitchEvent(uint* hPbx, SXEvent ev)
		{
			MiTai pbx = Instance().GetItem(new IntPtr(hPbx));
			if (pbx != null)
				pbx.OnSwitchEvent(ev);
		}
	}
}
