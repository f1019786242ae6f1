using  SyriFen.BootStrapper;

namespace SyriFen.Framework
{
	/// <summary>
	/// A Service provides the bootable methods 
	/// for use with the boot manager.
	/// </summary>
	public class StandardService
	{
		protected bool started;

		#region IBootable Members
		public virtual void Soldering(FastBootManager mgr)
		{
		}

		public virtual bool Powerup(FastBootManager mgr)
		{
			((IBootable)this).Initialize();
			
			return started;
		}

		public virtual void Poweroff(FastBootManager mgr)
		{
			((IBootable)this).Shutdown();
		}
		#endregion
		
	}
}
