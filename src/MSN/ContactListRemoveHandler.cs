namespace SyriFen.MSN {
    /// <summary>
    /// The provider is always MSN when raised by WindowsMessengerClass.
    /// </summary>
    public delegate void ContactListRemoveHandler(IMessengerContact pContact, SyriFen.Contacts.PresenceProvider provider);

}
