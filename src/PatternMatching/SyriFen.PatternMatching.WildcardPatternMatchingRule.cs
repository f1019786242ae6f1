/*
 * Turns a wildcard pattern into a regex fragment for use as one alternative of a larger pattern.
 * GetRegularExpression escapes regex metacharacters through a lookup table that is built once and
 * shared, then rewrites * and ?, then lets WrapFinalRegularExpression add case folding and anchors
 * from the rule's MatchOptions. Clone makes an instance of the runtime type and passes it to the
 * protected Clone overload, which copies the fields. Equality and hashing use name, pattern and
 * options.
 */
using System;
using Shared = SyriFen.Text.StringTools;
using System.Text;

namespace SyriFen.PatternMatching {
	/// <summary>
	/// In a pattern, * stands for any run of characters and ? for exactly one character. The
	/// pattern is turned into a regex.
	/// </summary>
	[Serializable]
	public class WildcardPatternMatchingRule : IPatternMatchingRule {

		/// <summary>
		/// The escape list leaves out * and ?, so both pass through escaping unchanged and
		/// WildcardCharactersToRegex can still find them.
		/// </summary>
		[NonSerialized]
		private const string		regexEscapeCharacters = ".()|<>:=!{}+,^$\\#[]";
		private string				matchPattern;
		private string				name;
		private MatchOptions		matchOptions;
		/// <summary>
		/// Static, so every rule shares one table; EscapeRegexCharacters fills it on first call.
		/// </summary>
		[NonSerialized]
		private static byte[]		regexCharsReplaceMap;

		public event EventHandler RuleChanged;

		/// <summary>
		/// Only the MatchPattern setter calls this, and only when the new value differs from the
		/// old one.
		/// </summary>
		protected void RaiseRuleChanged() {
			if (this.RuleChanged != null)
				this.RuleChanged(this, new EventArgs());
		}

		/// <summary>
		/// MatchOptions keeps the enum's zero value here, so neither flag test in
		/// WrapFinalRegularExpression passes and the regex is neither case-folded nor anchored.
		/// </summary>
		public WildcardPatternMatchingRule() {
			this.name = string.Empty;
			this.matchPattern = string.Empty;
		}

		public WildcardPatternMatchingRule(string matchPattern) {
			this.name = string.Empty;
			this.matchPattern = matchPattern;
		}

		public WildcardPatternMatchingRule(string matchPattern, string name) {
			this.name = name;
			this.matchPattern = matchPattern;
		}

		public WildcardPatternMatchingRule(string matchPattern, string name, MatchOptions matchOptions) {
			this.name = name;
			this.matchPattern = matchPattern;
			this.matchOptions = matchOptions;
		}

		public WildcardPatternMatchingRule(string matchPattern, MatchOptions matchOptions) {
			this.name = string.Empty;
			this.matchPattern = matchPattern;
			this.matchOptions = matchOptions;
		}

		public virtual string MatchPattern {
			get {
				return this.matchPattern;
			}
			set {
				if (this.matchPattern != value) {
					this.matchPattern = value;
					this.RaiseRuleChanged();
				}
			}
		}

		/// <summary>
		/// There is no setter; only constructors and the protected Clone assign it. When it is
		/// empty, the collection names the rule's group by its position instead.
		/// </summary>
		public virtual string Name {
			get {
				return this.name;
			}
		}

		public MatchOptions MatchOptions {
			get {
				return this.matchOptions;
			}
		}

		public virtual string GetRegularExpression() {
			return this.GetRegularExpression(this.matchOptions);
		}

		/// <summary>
		/// Activator needs a public parameterless constructor on the runtime type. A subclass with
		/// more fields must override the protected Clone to copy them.
		/// </summary>
		public virtual IPatternMatchingRule Clone() {
			return this.Clone((WildcardPatternMatchingRule)Activator.CreateInstance(this.GetType()));
		}

		protected virtual IPatternMatchingRule Clone(WildcardPatternMatchingRule newRule) {
			newRule.matchPattern = this.matchPattern;
			newRule.name = this.name;
			newRule.matchOptions = this.matchOptions;
			return newRule;
		}

		protected virtual string GetRegularExpression(MatchOptions options) {
			// Escaping must come before wildcard conversion, or the dots it inserts would be
			// escaped too. For example, "a.b*" becomes "a\.b" and then "a\.b.*".
			string regex = WildcardPatternMatchingRule.EscapeRegexCharacters(this.matchPattern, options);
			regex = WildcardPatternMatchingRule.WildcardCharactersToRegex(regex, options);
			regex = this.WrapFinalRegularExpression(regex, options);
			return regex;
		}

		public override bool Equals(object obj) {
			WildcardPatternMatchingRule rule = obj as SyriFen.PatternMatching.WildcardPatternMatchingRule;
			if (rule == null)
				return false;
			// The cast also accepts subclasses, so a SIP rule with the same name, pattern and
			// options equals a plain wildcard rule.
			return rule.Name == this.name && rule.MatchPattern == this.matchPattern && rule.MatchOptions == this.matchOptions;
		}

		/// <summary>
		/// Uses the same three fields as Equals, so rules that are equal always produce equal
		/// hashes.
		/// </summary>
		public override int GetHashCode() {
			return this.matchPattern.GetHashCode() ^ this.name.GetHashCode() ^ this.matchOptions.ToString().GetHashCode();
		}

		public override string ToString() {
			return String.Format("PatternMatchingRule[Name=\"{0}\", MatchPattern=\"{1}\", MatchFlags={2}]", this.name, this.matchPattern, this.matchOptions.ToString());
		}

		public static bool operator ==(WildcardPatternMatchingRule rule1, WildcardPatternMatchingRule rule2) {
			if ((object)rule1 == null && (object)rule2 == null)
				return true;
			if ((object)rule1 == null || (object)rule2 == null)
				return false;
			if (rule1 != null)
				return rule1.Equals(rule2);
			return rule2.Equals(rule1);
		}

		public static bool operator !=(WildcardPatternMatchingRule rule1, WildcardPatternMatchingRule rule2) {
			return !(rule1 == rule2);
		}

		protected virtual string WrapFinalRegularExpression(string ruleRegularExpression, MatchOptions options) {
			// With both options set, "12?" becomes "^(?i)12.$".
			if ((options & MatchOptions.CaseInsensitive) > 0)
				ruleRegularExpression = "(?i)" + ruleRegularExpression;
			if ((options & MatchOptions.BeginningToEnd) > 0)
				ruleRegularExpression = "^" + ruleRegularExpression + "$";
			return ruleRegularExpression;
		}

		/// <summary>
		/// Empty or null text returns an empty string, so an empty pattern matches the empty
		/// string. The collection's GetMatch skips such zero-length matches. Here "12?" becomes
		/// "12." and "x*" becomes "x.*".
		/// </summary>
		protected static string WildcardCharactersToRegex(string ruleText, MatchOptions options) {
			if (ruleText == null || ruleText.Length <= 0)
				return string.Empty;
			ruleText = ruleText.Replace("*", ".*");
			ruleText = ruleText.Replace("?", ".");
			return ruleText;
		}

		protected static string EscapeRegexCharacters(string ruleText, MatchOptions options) {
			if (ruleText == null)
				return string.Empty;
			
			// Built once, on first use. It is a 256-entry table holding 1 for each escape
			// character. Characters at or above 256 are never escaped.
			if (WildcardPatternMatchingRule.regexCharsReplaceMap == null) {
				WildcardPatternMatchingRule.regexCharsReplaceMap = new byte[256];
				string specials = WildcardPatternMatchingRule.regexEscapeCharacters;
				for (int i = 0; i < specials.Length; i++) {
					char c = specials[i];
					uint key = c;
					if (key < WildcardPatternMatchingRule.regexCharsReplaceMap.Length)
						WildcardPatternMatchingRule.regexCharsReplaceMap[key] = 1;
				}
			}

			StringBuilder buffRegexWordChars = new StringBuilder();
			string stringToEncode = Shared.NotNull(ruleText);
			for (int i = 0; i < stringToEncode.Length; i++) {
				char c = stringToEncode[i];
				// The length test keeps characters at code 256 and above from indexing past the
				// end of the table; such characters are copied without a backslash.
				if (c < WildcardPatternMatchingRule.regexCharsReplaceMap.Length && WildcardPatternMatchingRule.regexCharsReplaceMap[c] == 1)
					buffRegexWordChars.Append('\\');
				buffRegexWordChars.Append(c);
			}

			return buffRegexWordChars.ToString();
		}
	}
}
