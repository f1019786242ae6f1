namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	/// Position of each item in the common contact menu that PCLContextMenus builds
	/// (GetCommonContactItems); row menus clone the item at that position.
	/// </summary>
	public enum PCLCommonMenu
	{
		Separator = 0,
		RelatedGroups = 1,
		DeleteContacts = 2,
		FilterAdd = 3,
		Properties = 4,
		AddToGroup = 5,
		RemoveFromGroup = 6,
		PresenceUnsubscribe = 7,
		PresenceRefresh = 8,
		PresenceSubscribe = 9
	}
}
