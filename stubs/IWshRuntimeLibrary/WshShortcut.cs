// Stand-in for IWshRuntimeLibrary.WshShortcut (Windows Script Host shortcut). There is no shell link
// format here, so Save writes the shortcut's settings as "Name=value" lines into the file at its path
// and the constructor reads them back from an existing file.
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
	public class WshShortcut
	{
		private readonly string fullName;

		public WshShortcut(string pathLink)
		{
			fullName = pathLink;
			TargetPath = string.Empty;
			Arguments = string.Empty;
			WorkingDirectory = string.Empty;
			Description = string.Empty;
			WindowStyle = 1;
			if (File.Exists(pathLink))
			{
				foreach (string line in File.ReadAllLines(pathLink))
				{
					int split = line.IndexOf('=');
					if (split < 0)
						continue;
					string value = line.Substring(split + 1);
					switch (line.Substring(0, split))
					{
						case "TargetPath": TargetPath = value; break;
						case "Arguments": Arguments = value; break;
						case "WorkingDirectory": WorkingDirectory = value; break;
						case "Description": Description = value; break;
						case "WindowStyle": WindowStyle = Convert.ToInt32(value); break;
					}
				}
			}
		}

		public string FullName
		{
			get { return fullName; }
		}

		public string TargetPath { get; set; }

		public string Arguments { get; set; }

		public string WorkingDirectory { get; set; }

		public string Description { get; set; }

		public int WindowStyle { get; set; }

		public void Save()
		{
			StringBuilder text = new StringBuilder();
			text.Append("TargetPath=").AppendLine(TargetPath);
			text.Append("Arguments=").AppendLine(Arguments);
			text.Append("WorkingDirectory=").AppendLine(WorkingDirectory);
			text.Append("Description=").AppendLine(Description);
			text.Append("WindowStyle=").AppendLine(WindowStyle.ToString());
			File.WriteAllText(fullName, text.ToString());
		}
	}
}
