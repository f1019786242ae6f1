namespace SyriFen.Contacts
{
    /// <summary>
    /// Tells PIMChanged listeners who made a change so sync can skip reacting to its own writes.
    /// </summary>
    public enum OperationContext
    {
		/// <summary>
		/// The context is unimportant
		/// </summary>
		DontCare,

		/// <summary>
		/// The context is the sync object copying changes FROM the local PIM TO the PAB
		/// </summary>
		CopyLocalContactsToPAB,

		/// <summary>
		/// The context is the sync object copying changes FROM the corporate directory TO the PAB
		/// </summary>
		CopyPABContactsToLocal,

		/// <summary>
		/// The context is the sync object copying changes FROM the local PIM TO the PAB
		/// </summary>
		CopyLocalGroupsToPAB,

		/// <summary>
		/// The context is the sync object copying changes FROM the corporate directory TO the PAB.
		/// </summary>
		CopyPABGroupsToLocal,
	
		/// <summary>
		/// The context is the address book synchronizer, asynchronously committing changes that were
		/// marked Dirty during PIM events.
		/// </summary>
		AddressBookSynchronizerUpdate,	
	
		/// <summary>
		/// The context is the results of a local copy or drag/drop group operation to the 
		/// personal contact group.
		/// </summary>
		CopyOrDragDropGroupToPCL,

        /// <summary>
        /// The operation is the flat file contact shutter to update changes from external clients.
        /// </summary>
        ContactShutterUpdate
    }
}
