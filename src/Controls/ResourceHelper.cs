using System.Reflection;
using System.Resources;
using SyriFen.Controls;

#region Libraries

#endregion

namespace SyriFen.Controls {

	/// <summary>
	/// Provides one lazily created resource manager for this assembly's message strings.
	/// </summary>
	internal class ResourceHelper {
        #region private methods
        /// <summary>
		///     Initializes a new instance of the <see cref="ResourceHelper" /> class.
		/// </summary>
		private ResourceHelper() {
		}
        #endregion private methods

		#region public fields

		/// <summary>
		///     The RM
		/// </summary>
		private static ResourceManager rm;

		#endregion public fields

		#region private methods
		/// <summary>
		///     Gets the resource manager.
		/// </summary>
		/// <returns></returns>
		public static ResourceManager GetResourceManager() {
			// Created on first use and cached. The null check is not synchronized, so concurrent
			// first calls may create more than one instance.
			if ( rm == null ) {
				rm = new ResourceManager( "SyriFen.Controls.Messages", Assembly.GetExecutingAssembly() );
			}
			return rm;
		}

		#endregion private methods
	}
}
