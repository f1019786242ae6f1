/*
 * Holds a file's bytes, the path they came from, and the filters offered when picking a
 * replacement file. Setting FileContents stamps LastUpdateTime. BrandCAHelper.GenerateScript
 * writes the bytes into an install folder under the file name taken from SourceFilePath.
 * FileDialogFilterString builds the "description|patterns" text used by Windows Forms file
 * dialogs, and Clone copies the bytes and filters.
 */
using System;
using System.Text;

namespace SyriFen.Branding
{
	/// <summary>
	/// This class holds the information needed to add file
	/// contents to the MSI at build time.  
	/// </summary>
	[Serializable]
	public class FileElement : ICloneable
	{
		private DateTime lastUpdateTime;
		private byte[] fileContents = new byte[0];
		private string sourceFilePath = string.Empty;
		private FileFilter[] fileFilters = new FileFilter[0];

		public FileElement() {}

		public byte[] FileContents 
		{ 
			get
			{
				return this.fileContents;
			} 
			set
			{
				// Null is ignored, so the setter cannot make FileContents null, and the timestamp
				// moves only on a real assignment.
				if (value != null)
				{
					this.fileContents = value;
					this.lastUpdateTime = DateTime.Now;
				}
			} 
		}

		/// <summary>
		/// This holds default(DateTime) until FileContents is first set.
		/// </summary>
		public DateTime LastUpdateTime { get { return this.lastUpdateTime; } }

		/// <summary>
		/// The path the file contents were taken from.  The file name part
		/// of this path is used as the name of the file written at install time.
		/// </summary>
		public string SourceFilePath 
		{ 
			get
			{
				return this.sourceFilePath;
			}
			set
			{
				this.sourceFilePath = value;
			}
		}

		public FileFilter[] FileFilters
		{
			get
			{
				return fileFilters;
			}
			set
			{
				fileFilters = value;
			}
		}

		public string FileDialogFilterString
		{
			get
			{
				StringBuilder builder = new StringBuilder();

				for (int i = 0; i < FileFilters.Length; i++)
				{
					FileFilter filter = FileFilters[i];
					// Filters with no patterns are skipped along with their description. Example:
					// Images with *.png and *.jpg, then All with *.* gives
					// Images|*.png;*.jpg|All|*.*
					if (filter.Filters.Length < 1)
						continue;

					if (builder.Length > 0)
					{
						builder.Append(@"|");
					}
					builder.Append(filter.Description);
					builder.Append(@"|");
					for (int j = 0; j < filter.Filters.Length; j++)
					{
						string s = filter.Filters[j];
						builder.Append(s);
						if (j < filter.Filters.Length - 1)
						{
							builder.Append(@";");
						}
					}
				}

				return builder.ToString();
			}
		}

		public object Clone()
		{
			FileElement clone = new FileElement();

			if (this.fileContents != null)
			{
				clone.fileContents = new byte[this.fileContents.Length];
				this.fileContents.CopyTo(clone.fileContents, 0);
			}

			// FileFilter.Clone copies each pattern array, so changes to the clone's filters do not
			// reach the original.
			clone.fileFilters = new FileFilter[this.fileFilters.Length];
			for (int i = 0; i < this.fileFilters.Length; i++)
			{
				clone.fileFilters[i] = (FileFilter) fileFilters[i].Clone();
			}

			clone.lastUpdateTime = this.lastUpdateTime;
			clone.sourceFilePath = this.sourceFilePath;

			return clone;
		}
	}
}
