using System;

namespace SyriFen.PatternMatching
{
	/// <summary>
	/// Provides match options to the pattern matching system.
	/// </summary>
	[Flags]
	public enum MatchOptions
	{
		/// <summary>
		/// Indicates that no options apply.
		/// </summary>
		None,
		/// <summary>
		/// Indicates that a *pattern* construct will not stop at a period as in *.*.
		/// </summary>
		BeginningToEnd,
		/// <summary>
		/// Indicates that a case insensitive match should be performed.
		/// </summary>
		CaseInsensitive
	}
}
