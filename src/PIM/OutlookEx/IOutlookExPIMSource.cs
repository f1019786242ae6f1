using System;

namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Represents an Outlook data source.
	/// </summary>
	public interface IOutlookExPIMSource : IPIMSource
	{
		/// <summary>
		/// Gets the name of the active profile.
		/// </summary>
		/// <value>
		/// The name of the active profile.
		/// </value>
		string ActiveProfile
		{
			// ActiveProfile and SharedProfile are separate profile names.
			get;
		}

		/// <summary>
		/// Gets the name of the shared profile.
		/// </summary>
		/// <value>
		/// The name of the shared profile.
		/// </value>
		string SharedProfile
		{
			get;
		}

		/// <summary>
		/// Gets a list of all profiles in the high-level MAPI interface.
		/// </summary>
		/// <returns>A newly allocated <see cref="Array"/>.</returns>
		IProfile[] GetProfiles();

		/// <summary>
		/// Gets or sets the fetch mode.
		/// </summary>
		/// <value>
		/// The <see cref="FetchMode"/>.
		/// </value>
		FetchMode FetchMode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the support mode.
		/// </summary>
		/// <value>
		/// The <see cref="SupportMode"/>.
		/// </value>
		SupportMode SupportMode
		{
			get;
			// SupportMode values are 1 and 2, so the default 0 matches no member.
			set;
		}

		/// <summary>
		/// Sets the Outlook observer.
		/// </summary>
		/// <param name="observer">The observer assigned to the source.</param>
		void SetObserver( OutlookObserver observer );

		/// <summary>
		/// Sets the Outlook data renderer.
		/// </summary>
		/// <param name="renderer">The renderer assigned to the source.</param>
		void SetRenderer( OutlookDataObjectRenderer renderer );

	    /// <summary>
        /// Notifies the caller when the Outlook source is not responding
        /// to requests.
        /// </summary>
        event EventHandler SourceNotResponding;

	}
}
