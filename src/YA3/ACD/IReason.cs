namespace SyriFen.YA3.ACD {
	/// <summary>
	/// This object represents a call reason.
	/// </summary>
	public interface IReason
	{
		/// <summary>
		/// The code.
		/// </summary>
		string Code {get; set;}

		/// <summary>
		/// The label.
		/// </summary>
		string Label {get; set;}

		/// <summary>
		/// Generic accessor.
		/// </summary>
		string this[string idx] {get; set;}
	}
}
