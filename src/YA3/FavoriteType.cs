using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// What a favourite menu item holds: a phone number, an e-mail address, an instant messenger
	/// (MSN or LCS) address, a special entry, or nothing.
	/// </summary>
	public enum FavoriteType
	{
		Empty,
		PhoneNumber,
		EmailAddress,
		InstantMessengerMSN,
		InstantMessengerLCS,
		SpecialCaseItem
	}
}
