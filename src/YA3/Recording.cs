/*
 * Wraps a recording file name and makes recordings equal by that name.
 */
using System;

namespace SyriFen.YA3
{
	public class Recording : IRecording
	{
		private readonly string fileName;

		public Recording(string fileName)
		{
			this.fileName = fileName;
		}
		public string FileName
		{
			get { return this.fileName; }
		}

		/// <summary>
		/// Any IRecording with an equal name matches; other objects fall back to reference
		/// equality, so they never match.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is IRecording))
				return base.Equals(obj);

			return (string.Compare((obj as IRecording).FileName, this.fileName) == 0);
		}
		public override int GetHashCode()
		{
			return this.fileName.GetHashCode();
		}
	}
}
