using System;

namespace SyriFen.Framework
{
	/// <summary>
	/// A ringtone file, named by its file name and the kind of directory it lives in.
	/// </summary>
	[Serializable]
	public class Ringtone
	{
		public enum RingtoneType
		{
			Default,
			Distributed,
			Custom,
			SystemRingtone
		}

		private string fileName;
		private readonly RingtoneType type;

		public Ringtone(string fileName, RingtoneType type)
		{
			this.fileName = fileName;
			this.type = type;
		}

		public string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		public RingtoneType Type
		{
			get { return type; }
		}

		/// <summary>
		/// The full path of the file; empty for the default and system ringtones, which play
		/// the phone's own ring.
		/// </summary>
		public string FilePath
		{
			get
			{
				switch (type)
				{
					case RingtoneType.Distributed:
						return RingtoneService.DistributedRingtonesDirectory + fileName;
					case RingtoneType.Custom:
						return RingtoneService.CustomRingtonesDirectory + fileName;
					default:
						return string.Empty;
				}
			}
		}

		public override bool Equals(object obj)
		{
			Ringtone other = obj as Ringtone;
			return other != null && fileName == other.fileName && type == other.type;
		}

		public override int GetHashCode()
		{
			return (fileName + "|" + type).GetHashCode();
		}

		public override string ToString()
		{
			return fileName;
		}
	}
}
