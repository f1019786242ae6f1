/*
 * Ties a property sheet controller to the fast boot manager: Soldering subscribes to Progress,
 * Powerup marks it started, and Poweroff shuts it down and unsubscribes. Progress events go to the
 * overridable HandleFastBootManagerProgress, which is empty by default.
 */
using System;

using  SyriFen.BootStrapper;
using  SyriFen.Library;
using System.Windows.Forms;

namespace SyriFen.Framework
{
	/// <summary>
	/// A PropertySheetController provides the bootable methods 
	/// and follows the progress of the boot manager.
	/// </summary>
	public class StandardPropertySheetController
	{
		protected bool started;
		protected string sheetName;
		protected IPropertySheetManager propertySheetManager;
		protected ActionListService actionListService;

		#region IBootable Members
		public virtual void Soldering(FastBootManager mgr)
		{
			mgr.Progress += new FastBootManager.ProgressEventHandler(OnFastBootManagerProgress);
		}

		public virtual bool Powerup(FastBootManager mgr)
		{
			started = true;
			return started;
		}

		public virtual void Poweroff(FastBootManager mgr)
		{
			((IBootable)this).Shutdown();
			// A new delegate for the same method removes the one added in Soldering, because
			// delegates compare by target and method.
			mgr.Progress -= new FastBootManager.ProgressEventHandler(OnFastBootManagerProgress);
		}

		private void OnFastBootManagerProgress(FastBootManager.ProgressEventArgs args)
		{
			HandleFastBootManagerProgress(args);
		}

		public virtual void HandleFastBootManagerProgress(FastBootManager.ProgressEventArgs args) 
		{
		}
		#endregion
		
	}
}
