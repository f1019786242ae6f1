using System;

namespace SyriFen.Framework
{
	/// <summary>
	/// A user interface language: its display name and its culture code.
	/// </summary>
	[Serializable]
	public class Language : ICloneable, IComparable
	{
		private string name;
		private string code;

		public Language() : this("English", "")
		{
		}

		public Language(string name, string code)
		{
			this.name = name;
			this.code = code;
		}

		public string Name
		{
			get { return name; }
		}

		public string Code
		{
			get { return code; }
		}

		public object Clone()
		{
			return new Language(name, code);
		}

		/// <summary>
		/// Languages sort by display name.
		/// </summary>
		public int CompareTo(object obj)
		{
			Language other = obj as Language;
			if (other == null)
			{
				return 1;
			}
			return string.Compare(name, other.name, StringComparison.CurrentCulture);
		}

		public override bool Equals(object obj)
		{
			Language other = obj as Language;
			return other != null && name == other.name && code == other.code;
		}

		public override int GetHashCode()
		{
			return (name + "|" + code).GetHashCode();
		}

		/// <summary>
		/// The display name, as shown in the language lists.
		/// </summary>
		public override string ToString()
		{
			return name;
		}
	}
}
