namespace SyriFen.YA3.ACD {
	/// <summary>
	/// Represents a range of ACD agents.
	/// </summary>
	public interface IAgentRange
	{
		/// <summary>
		/// Defines the index of the first agent in the range.
		/// </summary>
		int FirstValue {get; set;}

		/// <summary>
		/// Defines the index of the last agent in the range.
		/// </summary>
		int LastValue {get; set;}
	}

}
