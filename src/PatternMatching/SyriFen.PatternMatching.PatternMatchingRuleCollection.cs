/*
 * Keeps an ordered list of pattern matching rules and merges them into one regular expression: an
 * outer group with one named alternative per rule. Each mutator sets the dirty flag, and
 * RegexString, CompiledRegex, IsMatch and GetMatch recompile first whenever it is set. GetMatch
 * maps the first group that captured text back to its rule by position. Equality, hashing, cloning
 * and serialization use the rule list alone.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace SyriFen.PatternMatching {
	
	[Serializable]
	public class PatternMatchingRuleCollection : ISerializable, IEnumerable {
		
		private ArrayList		rules;
		/// <summary>
		/// Starts true, so the first query after construction, cloning or deserialization builds
		/// the regex.
		/// </summary>
		[NonSerialized]
		private bool			dirty = true;
		[NonSerialized]
		private string			regexString = string.Empty;
		[NonSerialized]
		private Regex			compiledRegex;
		
		public string RegexString {
			get {
				if (this.dirty)
					this.Compile();
				return this.regexString;
			}
		}
		
		public Regex CompiledRegex {
			get {
				if (this.dirty)
					this.Compile();
				return this.compiledRegex;
			}
		}
		
		public PatternMatchingRuleCollection() {
			this.rules = new ArrayList();
		}
		
		public bool IsMatch(string value) {
			if (this.dirty)
				this.Compile();
			// With no rules the pattern is "()", which matches any string, so an empty collection
			// reports a match here while GetMatch returns null.
			return this.compiledRegex != null && this.compiledRegex.IsMatch(value);
		}
		
		public IPatternMatchingRule GetMatch(string value) {
			if (this.dirty)
				this.Compile();
			
			if (this.compiledRegex == null)
				return null;
			Match match = this.CompiledRegex.Match(value);
			if (!match.Success)
				return null;
			
			GroupCollection groups = match.Groups;
			Group group;
			IPatternMatchingRule rule = null;
			// Group 0 is the whole match, and ExplicitCapture keeps the unnamed outer group from
			// capturing, so group i is the named group of rule i-1; for "((?<R001>a)|(?<gw>b))" on
			// "b", group 2 succeeds and rules[1] is returned.
			for (int i = 1; i < groups.Count; i++) {
				group = groups[i];
				// Only a group that captured non-empty text counts, so a rule whose expression
				// matched the empty string is passed over.
				if (group == null || !group.Success || group.Length <= 0)
					continue;
				rule = (IPatternMatchingRule)this.rules[i-1];
				break;
			}
			return rule;
		}
		
		public override bool Equals(object obj) {
			PatternMatchingRuleCollection collection = obj as PatternMatchingRuleCollection;
			// Cast to object so the null check does not recurse through the overloaded ==
			// operator, which itself calls Equals.
			if ((object)collection == null)
				return false;
			if (this.Count != collection.Count)
				return false;
			for (int i = 0; i < this.Count; i++) {
				if (!(this[i].Equals(collection[i])))
					return false;
			}
			return true;
		}
		
		public override int GetHashCode() {
			int hash = 0;
			// XOR ignores order and lets duplicate pairs cancel; equal collections still hash
			// alike because Equals compares the same rules position by position.
			foreach (IPatternMatchingRule rule in this.rules)
				hash ^= rule.GetHashCode();
			return hash;
		}
		
		public static bool operator ==(PatternMatchingRuleCollection collection1, PatternMatchingRuleCollection collection2) {
			if ((object)collection1 == null && (object)collection2 == null)
				return true;
			if ((object)collection1 == null || (object)collection2 == null)
				return false;
			return collection1.Equals(collection2);
		}
		
		public static bool operator !=(PatternMatchingRuleCollection collection1, PatternMatchingRuleCollection collection2) {
			return !(collection1 == collection2);
		}
		
		public PatternMatchingRuleCollection ShallowClone() {
			PatternMatchingRuleCollection newCollection = new PatternMatchingRuleCollection();
			// The list is copied but the rule objects are shared, so changes inside a rule show in
			// both collections; the new collection starts dirty and compiles its own regex.
			newCollection.rules = (ArrayList)this.rules.Clone();
			return newCollection;
		}
		
		public PatternMatchingRuleCollection DeepClone() {
			PatternMatchingRuleCollection newCollection = new PatternMatchingRuleCollection();
			IPatternMatchingRule newRule;
			foreach (IPatternMatchingRule rule in this.rules) {
				newRule = rule.Clone();
				newCollection.Add(newRule);
			}
			return newCollection;
		}
		
		private void Compile() {
			try {
				StringBuilder regexBuilder = new StringBuilder();
				regexBuilder.Append('(');
				bool first = true;
				string ruleName;
				int ruleNum = 0;
				foreach (IPatternMatchingRule rule in this.rules) {
					ruleNum++;
					if (first)
						first = false;
					else regexBuilder.Append('|');
					// An unnamed rule gets a group name from its 1-based position, so the third
					// rule, if unnamed, becomes R003.
					ruleName = rule.Name.Length > 0 ? rule.Name : string.Format("R{0:d3}", ruleNum);
					regexBuilder.AppendFormat("(?<{0}>{1})", ruleName, rule.GetRegularExpression());
				}
				regexBuilder.Append(')');
				this.regexString = regexBuilder.ToString();
				// ExplicitCapture stops unnamed groups, the outer one and any inside rule
				// expressions, from capturing, which ties group numbers to the rule groups.
				this.compiledRegex = new Regex(this.regexString, RegexOptions.ExplicitCapture);
			}
			catch (Exception ex) {
				SyriFen.Application.Log.LogError("PatternMatchingRuleCollection", "Error occurred compiling pattern matching rules", ex);
			}
			finally {
				// Cleared even when compilation fails, so a failing rule set is logged once rather
				// than on every query until the list changes; compiledRegex then keeps its earlier
				// value, null if never built.
				this.dirty = false;
			}
		}
		
		public int Add(IPatternMatchingRule value) {
			this.dirty = true;
			return this.rules.Add(value);
		}

		public bool Contains(IPatternMatchingRule value) {
			return this.rules.Contains(value);
		}

		public void Clear() {
			// Clearing an empty list leaves the compiled regex valid, so the flag is set only when
			// rules are removed.
			if (this.rules.Count > 0) {
				this.dirty = true;
				this.rules.Clear();
			}
		}

		public int IndexOf(IPatternMatchingRule value) {
			return this.rules.IndexOf(value);
		}

		public void Insert(int index, IPatternMatchingRule value) {
			this.dirty = true;
			this.rules.Insert(index, value);
		}

		public void Remove(IPatternMatchingRule value) {
			this.dirty = true;
			this.rules.Remove(value);
		}

		public void RemoveAt(int index) {
			this.dirty = true;
			this.rules.RemoveAt(index);
		}

		public IPatternMatchingRule this[int index] {
			get {
				return (IPatternMatchingRule)this.rules[index];
			}
			set {
				this.dirty = true;
				this.rules[index] = value;
			}
		}

		public bool IsReadOnly {
			get {
				return this.rules.IsReadOnly;
			}
		}

		public bool IsFixedSize {
			get {
				return rules.IsFixedSize;
			}
		}

		public void CopyTo(Array array, int index) {
			this.rules.CopyTo(array, index);
		}

		public int Count {
			get {
				return this.rules.Count;
			}
		}

		public object SyncRoot {
			get {
				return this.rules.SyncRoot;
			}
		}

		public bool IsSynchronized {
			get {
				return this.rules.IsSynchronized;
			}
		}

		public IEnumerator GetEnumerator() {
			return this.rules.GetEnumerator();
		}

		#region Serialization

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			if (info == null)
				return;
			// Only the rule list is written; the flag, pattern string and Regex are non-serialized
			// and rebuilt from it.
			info.AddValue("rules", rules);
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter=true)]
		protected PatternMatchingRuleCollection(SerializationInfo info, StreamingContext context) {
			if (info == null)
				return;
			try {
				this.rules = (ArrayList)info.GetValue("rules", typeof(ArrayList));
			}
			catch (SerializationException) {}
		}

		#endregion
	}
}
