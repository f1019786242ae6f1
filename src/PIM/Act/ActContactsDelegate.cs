namespace SyriFen.PIM.Act
{
	/// <summary>
	/// Represents the method that will handle an ActUpdateContacts event.
	/// </summary>
	public delegate void ActContactsDelegate( ActContactsEventArgs args );
}
