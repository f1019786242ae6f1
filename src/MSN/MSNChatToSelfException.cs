using System;

namespace SyriFen.MSN
{
	/// <summary>
	/// Exception when a Chat is attempted with self.
	/// </summary>
	public class MSNChatToSelfException : Exception
	{ 
		/// <summary>
		/// Default constructor
		/// </summary>
		public MSNChatToSelfException() : base() 
		{ } 
	}
}
