/*
 * Turns a wildcard SIP URI pattern into a regex whose anchored form lets a pattern without an @
 * also match the user part of a full address.
 */
using System;

namespace SyriFen.PatternMatching {
	[Serializable]
	public class SipUriWildcardPatternMatchingRule : WildcardPatternMatchingRule {

		public SipUriWildcardPatternMatchingRule() : base(string.Empty, MatchOptions.BeginningToEnd) {}

		public SipUriWildcardPatternMatchingRule(string matchPattern) : base(matchPattern, MatchOptions.BeginningToEnd) {}

		public SipUriWildcardPatternMatchingRule(string matchPattern, string name) : base (matchPattern, name, MatchOptions.BeginningToEnd) {}

		public SipUriWildcardPatternMatchingRule(string matchPattern, string name, MatchOptions matchOptions) : base (matchPattern, name, matchOptions) {}

		public SipUriWildcardPatternMatchingRule(string matchPattern, MatchOptions matchOptions) : base(matchPattern, matchOptions) {}

		public override string GetRegularExpression() {
			string sipUriWithoutBlanks = this.MatchPattern.Replace(" ", "");
			bool isFullAddress = sipUriWithoutBlanks.IndexOf('@') >= 0;
			// The base builds the body unanchored. The anchors below then give ^body$ when the
			// blank-stripped pattern has an @, and ^body(\@|$) when it has none, so the body may
			// end the string or be followed by @ and anything after it.
			string regex = base.GetRegularExpression(this.MatchOptions & ~SyriFen.PatternMatching.MatchOptions.BeginningToEnd);
			if ((this.MatchOptions & SyriFen.PatternMatching.MatchOptions.BeginningToEnd) > 0) {
				if (isFullAddress)
					regex = "^" + regex + "$";
				else regex = "^" + regex + "(\\@|$)";
			}
			return regex;
		}
	}
}
