using System;
using System.Collections;

namespace SyriFen.Research.MiTaiClassLib
{
	public partial class MiTaiCommStatus
	{
		/// <summary>
		/// Private so that callers go through Instance(); the map starts empty and the native layer
		/// is marked as not yet initialized.
		/// </summary>
		private MiTaiCommStatus()
		{
			m_mapHandleToPBX = new Hashtable();
			m_bInitialized = false;
		}
		
		/// <summary>
		/// Holds the instance lock for the whole call so that shutdown does not overlap AddItem,
		/// GetItem or RemoveItem. Any exception is swallowed, so a failed shutdown is silent.
		/// </summary>
		public void Shutdown()
		{
			try 
			{
				System.Threading.Monitor.Enter(this);
			
				// SXShutdown is only called when initialization has been recorded; otherwise the
				// call does nothing.
				if (m_bInitialized)
				{
					// shut down stuff
					Module1.SXShutdown(0);
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		public int Initialize()
		{
			return Initialize(false);
		}

		/// <summary>
		/// Lazily creates the single shared instance. The null check is not under a lock, so two
		/// threads racing on first use can each create one.
		/// </summary>
		public static MiTaiCommStatus Instance()
		{
			if (s_instance == null)
			{
				s_instance = new MiTaiCommStatus();
			}
			
			return s_instance;
		}

		/// <summary>
		/// A handle that is already present keeps its first MiTai; later adds for the same handle
		/// are ignored rather than throwing.
		/// </summary>
		public void AddItem(IntPtr hPbx, MiTai pbx)
		{
			try
			{
				System.Threading.Monitor.Enter(this);
			
				if (!m_mapHandleToPBX.ContainsKey(hPbx))
				{
					m_mapHandleToPBX.Add(hPbx, pbx);
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		public MiTai GetItem(IntPtr hPbx)
		{
			MiTai pPbx;
			try
			{
				System.Threading.Monitor.Enter(this);
			
				// Hashtable returns null for a missing key, so an unknown handle gives null
				// instead of an exception.
				pPbx = m_mapHandleToPBX[hPbx] as MiTai;
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
			
			return pPbx;
		}

		public void RemoveItem(IntPtr hPbx)
		{
			try
			{
				System.Threading.Monitor.Enter(this);
			
				// Removing a handle that is not present is a no-op.
				m_mapHandleToPBX.Remove(hPbx);
			}
			finally
			{
				System.Threading.Monitor.Exit(this);
			}
		}

		private bool m_bInitialized;

		//MiTAI_Y2K_Patch_v3
		private static MiTaiCommStatus s_instance;

		private Hashtable m_mapHandleToPBX;
			
		public void Dispose()
		{
			GC.SuppressFinalize(this);
		}
	}
}
