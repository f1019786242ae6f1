using System;
using SyriFen.Licensing;

namespace SyriFen.YA3.Licensing
{
	public class YALicensingSchemeEventArgs : EventArgs
	{
		/// <summary>
		/// The schemes associated with this Args object.
		/// </summary>
		public ILicensingScheme[] Schemes
		{
			get { return schemes; }
		}
		#region Ctors
		/// <summary>
		/// Constructor
		/// </summary>
		public YALicensingSchemeEventArgs( ILicensingScheme[] schemes )
		{
			// The array is stored as given, so later changes the caller makes to it are visible to
			// handlers.
			this.schemes = schemes;
		}
		#endregion
		#region Private members
		private readonly ILicensingScheme[] schemes;
		#endregion
	}
}
