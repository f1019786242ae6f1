namespace SyriFen.PIM.Act
{
	/// <summary>
	/// Encapsulates the initial version ACT! PIM source.
	/// </summary>
	public interface IActServiceProvider
	{
		/// <summary>
		/// Creates a contact item.
		/// </summary>
		/// <param name="company">Company.</param>
		/// <param name="framework">Framework.</param>
		/// <returns>An IAddressBookItem.</returns>
		IAddressBookItem CreateAddressBookItem( IFolder parent, object company, object framework );

		/// <summary>
		/// Creates a schedule item.
		/// </summary>
		/// <param name="activity">Activity.</param>
		/// <returns>A schedule item.</returns>
		IScheduleItem CreateScheduleItem( IFolder parent, object activity );
		
		/// <summary>
		/// Same arguments as CreateScheduleItem; use IsScheduleItem to choose between the two.
		/// </summary>
		ICalendarItem CreateCalendarItem( IFolder parent, object activity );

		string GetActVersion();
		bool IsLicensed();
		/// <summary>
		/// LogOn and LogOff work on a framework returned by CreateFramework.
		/// </summary>
		bool IsLoggedOn( object framework );
		void LogOn( object framework, string fileName, string userName, string password );
		/// <summary>
		/// Second overload adds a hostName and takes the file name after the credentials; the
		/// argument order differs from the first overload.
		/// </summary>
		void LogOn( object framework, string userName, string password, string fileName, string hostName );
		void LogOff( object framework );
		
		object CreateFramework( string name );
		object[] GetCompanies( object framework );
		object[] GetContacts( object framework );
		object[] GetActivities( object framework );
		bool IsScheduleItem( object activity );
        /// <summary>
        /// isSchedule chooses which filter rule applies to act.
        /// </summary>
        bool Filter( object act, bool isSchedule );
		bool HasContacts( object contact );

		/// <summary>
		/// Retrieves an object from the data source by ID.
		/// </summary>
		/// <param name="id">The ID of the object to retrieve.</param>
		/// <returns>The object corresponding to the ID.</returns>
		object GetObject( string id, DatabaseCollection databases );
	}
}
