/*
 * Ties a window controller to the fast boot manager: Soldering subscribes to Progress, Powerup
 * runs IBootable.Initialize and reports the started flag, and Poweroff shuts down and
 * unsubscribes.
 */
using System;

using  SyriFen.BootStrapper;
using System.Windows.Forms;

namespace SyriFen.Framework
{
	/// <summary>
	/// A WindowController provides the bootable methods 
	/// and follows the progress of the boot manager.
	/// </summary>
	public class StandardWindowController
	{
		protected bool started;

		#region IBootable Members
		public virtual void Soldering(FastBootManager mgr)
		{
			mgr.Progress += new FastBootManager.ProgressEventHandler(this.OnFastBootManagerProgress);
		}

		public virtual bool Powerup(FastBootManager mgr)
		{
			((IBootable)this).Initialize();
			
			// Returns whatever started holds after Initialize; the field starts false and this
			// class never sets it.
			return started;
		}

		public virtual void Poweroff(FastBootManager mgr)
		{
			((IBootable)this).Shutdown();
			mgr.Progress -= new FastBootManager.ProgressEventHandler(this.OnFastBootManagerProgress);
		}

		public void OnFastBootManagerProgress(FastBootManager.ProgressEventArgs args)
		{
			HandleFastBootManagerProgress(args);
		}

		/// <summary>
		/// Override point for boot progress events; empty by default.
		/// </summary>
		public virtual void HandleFastBootManagerProgress(FastBootManager.ProgressEventArgs args) 
		{
		}
		#endregion
	}
}
