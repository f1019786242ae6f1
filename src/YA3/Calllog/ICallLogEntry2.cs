namespace SyriFen.YA3.Calllog {
	using System;

	/// <summary>
	/// Call direction or outcome of a logged call; Unspecified covers entries with no known type.
	/// </summary>
	public enum CallType
	{
		/// <summary>
		/// Call received by the user.
		/// </summary>
		Incoming,
		
		/// <summary>
		/// Call placed by the user.
		/// </summary>
		Outgoing,

		/// <summary>
		/// Incoming call that was not answered.
		/// </summary>
		Missed,

		/// <summary>
		/// Type not set or unknown.
		/// </summary>
		Unspecified
	}

	/// <summary>
	/// Represents a calllog entry.
	/// </summary>
	public interface ICallLogEntry2
	{
		/// <summary>
		/// The Extension.
		/// </summary>
		string Extension { get; set; }

		/// <summary>
		/// Time this stopwatch logged.
		/// </summary>
		DateTime Date {get; set;}

		/// <summary>
		/// The call duration.
		/// </summary>
		TimeSpan Duration {get; set;}

		/// <summary>
		/// The number of the caller.
		/// </summary>
		string Number {get; set;}

		/// <summary>
		/// Time recorded.
		/// </summary>
		TimeSpan StopWatch {get; set;}

		/// <summary>
		/// Save for future reference.
		/// </summary>
		string Id {get; set;}

		/// <summary>
		/// The name of the caller.
		/// </summary>
		string Name {get; set;}

		/// <summary>
		/// The location of the caller.
		/// </summary>
		string Annotation {get; set;}

		/// <summary>
		/// The number dialable by the user.
		/// </summary>
		string DialableNumber {get;}

		/// <summary>
		/// Path and Filename of a recording if it exists.
		/// </summary>
		string Recording {get; set;}

		/// <summary>
		/// Length of the Recording if it exists.
		/// </summary>
		TimeSpan RecordingLength {get; set;}

		/// <summary>
		/// The type of the call.
		/// </summary>
		CallType Type {get; set;}

		/// <summary>
		/// Redeclared so implementations define entry equality, such as for duplicate detection in
		/// call history.
		/// </summary>
		bool Equals(object obj);

		/// <summary>
		/// Must agree with Equals: entries that compare equal must return the same hash code.
		/// </summary>
		int GetHashCode();

	}


}
