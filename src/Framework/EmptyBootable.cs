using  SyriFen.BootStrapper;

namespace SyriFen.Framework
{
	/// <summary>
	/// An empty service to stuff into bootables.
	/// </summary>
	public class EmptyBootable
	{
		/// <summary>
		/// All three members do nothing, and Powerup reports not started.
		/// </summary>
		public void Soldering(FastBootManager bmgr)
		{
		}

		public bool Powerup(FastBootManager bmgr)
		{
			return false;
		}
		
		public void Poweroff(FastBootManager mgr)
		{
		}
	}

}
