/*
 * Describes one file-dialog filter entry: a description and its wildcard patterns, both non-null
 * by default. Clone copies the pattern array, so the copy can be changed on its own, while the
 * strings, being immutable, are shared.
 */
using System;

namespace SyriFen.Branding
{
	[Serializable]
	public class FileFilter : ICloneable
	{
		private string description = string.Empty;
		private string[] filters = new string[0];

		public FileFilter()
		{
		}

		public FileFilter(string description)
		{
			this.description = description;
		}

		public string Description
		{
			get
			{
				return description;
			}
			set
			{
				description = value;
			}
		}

		public string[] Filters
		{
			get
			{
				return filters;
			}
			set
			{
				filters = value;
			}
		}

		public object Clone()
		{
			FileFilter clone = new FileFilter();
			clone.description = this.description;
			clone.filters = (string[]) this.filters.Clone();

			return clone;
		}
	}
}
