namespace SyriFen.PIM
{
	/// <summary>
	/// Specifies a well-known data source object.
	/// </summary>
	public enum WellKnownObject
	{
		/// <summary>
		/// NotSpecified is first and so is the default value 0.
		/// </summary>
		NotSpecified,
		ViewSource,
		UnderlyingSource,
		NativeObject,
		RootFolder,
		PrimaryFolder,
		DefaultFolder
	}
}
