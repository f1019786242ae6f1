using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// What pops up for calls on one line (extension): the incoming-call popup, the communication
	/// window on incoming or outgoing calls, and the knowledge-management popup.
	/// </summary>
	[Serializable]
	public class ScreenPopInfo : ICloneable
	{
		private string extension;
		private bool incomingCallPopup;
		private bool comWindowOnIncomingCall;
		private bool comWindowOnOutgoingCall;
		private bool kmPopup;
		private bool isSoftphone;

		// Set while the settings are edited and not yet saved; not persisted.
		[NonSerialized]
		private bool isDirty;

		public ScreenPopInfo()
		{
		}

		public ScreenPopInfo(string extension)
		{
			this.extension = extension;
		}

		public string Extension
		{
			get { return this.extension; }
			set { this.extension = value; }
		}

		public bool IncomingCallPopup
		{
			get { return this.incomingCallPopup; }
			set { this.incomingCallPopup = value; }
		}

		public bool ComWindowOnIncomingCall
		{
			get { return this.comWindowOnIncomingCall; }
			set { this.comWindowOnIncomingCall = value; }
		}

		public bool ComWindowOnOutgoingCall
		{
			get { return this.comWindowOnOutgoingCall; }
			set { this.comWindowOnOutgoingCall = value; }
		}

		public bool KnowledgeManagementPopup
		{
			get { return this.kmPopup; }
			set { this.kmPopup = value; }
		}

		public bool IsSoftphone
		{
			get { return this.isSoftphone; }
			set { this.isSoftphone = value; }
		}

		public bool IsDirty
		{
			get { return this.isDirty; }
			set { this.isDirty = value; }
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		/// <summary>
		/// Two entries are equal when they hold the same line and the same popup choices.
		/// </summary>
		public override bool Equals(object obj)
		{
			ScreenPopInfo other = obj as ScreenPopInfo;
			if (other == null)
				return false;
			return this.extension == other.extension
				&& this.incomingCallPopup == other.incomingCallPopup
				&& this.comWindowOnIncomingCall == other.comWindowOnIncomingCall
				&& this.comWindowOnOutgoingCall == other.comWindowOnOutgoingCall
				&& this.kmPopup == other.kmPopup
				&& this.isSoftphone == other.isSoftphone;
		}

		public override int GetHashCode()
		{
			return this.extension == null ? 0 : this.extension.GetHashCode();
		}
	}
}
