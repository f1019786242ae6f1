using System;

namespace SyriFen.Library.Advisory
{
	/// <summary>
	/// Marks a window class or one of its events with a sound of the Windows sound scheme
	/// (HKCU\AppEvents\Schemes\Apps\app\sound). On a class with a sound, the sound plays when
	/// the window is shown; on an event, when the event is raised. A class marked without a sound
	/// only tells AudibleAlerts to look at its events. The label is the resource key of the name
	/// the sound control panel shows.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Event, Inherited = true, AllowMultiple = false)]
	public sealed class SoundAttribute : Attribute
	{
		private readonly string appKey;
		private readonly string soundKey;
		private readonly string label;
		private readonly string defaultFile;

		public SoundAttribute()
		{
		}

		/// <summary>
		/// A sound of this program.
		/// </summary>
		public SoundAttribute(string soundKey, string label)
			: this(null, soundKey, label, null)
		{
		}

		/// <summary>
		/// A sound of the given application key (".Default" for the system sounds), with the
		/// wave file it has until the user picks another.
		/// </summary>
		public SoundAttribute(string appKey, string soundKey, string label, string defaultFile)
		{
			this.appKey = appKey;
			this.soundKey = soundKey;
			this.label = label;
			this.defaultFile = defaultFile;
		}

		/// <summary>
		/// The application key of the sound: the one given, else the name of the program.
		/// </summary>
		public string AppKey
		{
			get { return appKey != null ? appKey : AudibleAlerts.ApplicationKey; }
		}

		public string SoundKey
		{
			get { return soundKey; }
		}

		public string Label
		{
			get { return label; }
		}

		public string DefaultFile
		{
			get { return defaultFile; }
		}

		/// <summary>
		/// True when the attribute names a sound.
		/// </summary>
		public bool HasSound
		{
			get { return soundKey != null && soundKey.Length > 0; }
		}
	}
}
