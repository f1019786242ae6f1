namespace SyriFen.PIM.InteropServices.Ole
{
	/// <summary>
	/// Specifies level of detail contained in the OLE object representation.
	/// </summary>
	public enum AspectType : int
	{
		/// <summary>
		/// Level of detail providing content information.
		/// </summary>
		Content = 1,
		/// <summary>
		/// Level of detail providing thumbnail information.
		/// </summary>
		Thumbnail = 2,
		/// <summary>
		/// Level of detail providing icon information.
		/// </summary>
		Icon = 4,
		/// <summary>
		/// Level of detail providing printable document information.
		/// </summary>
		PrintableDocument = 8,
		/// <summary>
		/// No level of detail specified.
		/// </summary>
		None = 0,
		/// <summary>
		/// All levels of detail.
		/// </summary>
		All = 16
	}
}
