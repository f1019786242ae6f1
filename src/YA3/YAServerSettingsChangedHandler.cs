namespace SyriFen.YA3 {
	/// <summary>
	/// Represents the method that handles the event raised after YA server settings change.
	/// </summary>
	public delegate void YAServerSettingsChangedHandler(object sender, YAServerSettingChangedEventArgs args);
}
