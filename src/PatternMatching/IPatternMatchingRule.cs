using System;

namespace SyriFen.PatternMatching
{
	/// <summary>
	/// Represents a pattern-matching rule.
	/// </summary>
	public interface IPatternMatchingRule
	{
		/// <summary>
		/// Raised when the rule changes.
		/// </summary>
		event EventHandler RuleChanged;

		/// <summary>
		/// Gets or sets the pattern to match against incoming data.
		/// </summary>
		/// <value>
		/// The pattern to match.
		/// </value>
		string MatchPattern
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the name of the rule.
		/// </summary>
		/// <value>
		/// The name of the rule.
		/// </value>
		string Name
		{
			get;
		}

		/// <summary>
		/// Gets options controlling case sensitivity and sub-domain matching.
		/// </summary>
		/// <value>
		/// The options used when constructing the regular expressions.
		/// </value>
		MatchOptions MatchOptions
		{
			// MatchOptions flags used to build the regular expression.
			get;
		}

		/// <summary>
		/// Constructs a regular expression from the pattern.
		/// </summary>
		/// <returns>A regular expression encapsulating the rule's pattern.</returns>
		string GetRegularExpression();

		/// <summary>
		/// Creates a deep copy of this instance.
		/// </summary>
		/// <returns>A new instance of this type.</returns>
		IPatternMatchingRule Clone();
	}
}
