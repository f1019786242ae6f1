namespace SyriFen.YA3.ACD {
	/// <summary>
	/// This object holds the ACD settings.
	/// </summary>
	public interface IACDSettings
	{
		/// <summary>
		/// The possible call reasons.
		/// </summary>
		IReason[] CallReasons {get; set;}

		/// <summary>
		/// The possible busy reasons.
		/// </summary>
		IReason[] BusyReasons {get; set;}

		/// <summary>
		/// Generic accessor.
		/// </summary>
		string this[string idx] {get; set;}
	}

	/// <summary>
	/// This object holds additional ACD settings.
	/// </summary>
	public interface IACDSettings2: IACDSettings
	{
		/// <summary>
		/// Base ACD settings.
		/// </summary>
		IACDSettings ACDSettings {get; set;}

		/// <summary>
		/// The ACD groups.
		/// </summary>
		IACDGroup[] ACDGroups {get; set;}
	}
}
