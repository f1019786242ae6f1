namespace SyriFen.Collaboration
{
	/// <summary>
	/// Avaliable layout modes for a collaboration session.
	/// </summary>
	public enum LayoutType
	{
		/// <summary>
		/// Numbering starts at 1, so a zero value is not a defined layout.
		/// </summary>
		Style1=1,
		Style2=2,
		Style3=3,
		Webinar=4,
		ShareOnly=5,
		VideoOnly=6,
		FullScreen=7
	}
}
