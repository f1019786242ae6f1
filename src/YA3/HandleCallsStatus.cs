namespace SyriFen.YA3
{
	/// <summary>
	/// The device and audio choices shown on the HandleCalls property sheet: the saved state and
	/// the state being edited are each held in one of these.
	/// </summary>
	internal struct HandleCallsStatus
	{
		/// <summary>Index of the phone in the device combo (0 = first entry).</summary>
		public int device;
		/// <summary>Display names of the chosen audio devices.</summary>
		public string microphone;
		public string speaker;
		public string alert;
		/// <summary>Whether the device chooser prompts at start.</summary>
		public bool promptme;
		/// <summary>Whether the client starts offline.</summary>
		public bool workoffline;
	}
}
