namespace SyriFen.YA3 {
	/// <summary>
	/// Values are set explicitly, so reordering or inserting members keeps each existing number.
	/// </summary>
	public enum SwitchSettingsOperation
	{
		// Summary:
		//     Add a custom DialPlan entry.
		Add = 0,
		//
		// Summary:
		//     Update a custom DialPlan entry.
		Update = 1,
		//
		// Summary:
		//     Remove a custom DialPlan entry.
		Remove = 2,
		//
		// Summary:
		//     Reset a custom DialPlan entry (or all custom DialPlan entries if Entry is null).
		Reset = 3,
	}
}
