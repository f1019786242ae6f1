using System;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	/// The kind of entry a row of the contact information window holds. None marks rows that are
	/// not one of the typed entries, and is skipped when defaults are assigned.
	/// </summary>
	public enum ContactInfoType
	{
		None,
		Phone,
		Email,
		Messenger,
		Communicator
	}
}
