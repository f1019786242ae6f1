namespace SyriFen.YA3
{
    /// <summary>
    /// Interface for peer relationship administration
    /// </summary>
    public interface IYAPeerRelationshipAdminService
    {
        void SubscribeToChanges(YAPeerRelationshipAdminEventSink sink);

        void UnSubscribeToChanges(YAPeerRelationshipAdminEventSink sink);

        /// <summary>
        /// Gets all peer relationships in the system regardless of scheme
        /// </summary>
        /// <returns>
        /// Returns all the peer relationships in the system
        /// </returns>
        IYAPeerRelationshipInfo [] GetAllPeerRelationships();

        /// <summary>
        /// Retrieves the peer relationship info corresponding to the peer directory server.
        /// </summary>
        /// <param name="IPAddressOfPeer">
        /// The IP address of the peer.
        /// </param>
        /// <returns>A <see cref="YAPeerRelationshipInfo"/> object that holds the corresponding information</returns>
        IYAPeerRelationshipInfo GetPeerRelationship(string IPAddressOfPeer);

        /// <summary>
        /// Adds a peer relationship to the underlying database.
        /// </summary>
        /// <param name="rel">Peer relationship information that must be added.</param>
        void AddPeerRelationship(IYAPeerRelationshipInfo rel);

        /// <summary>
        /// Removes the set of peer relationships from the underlying database.
        /// </summary>
        /// <param name="rels">
        /// An array of YAPeerRelationshipInfo objects corresponding to the peer relationships
        /// that must be removed.
        /// </param>
        void RemovePeerRelationships(IYAPeerRelationshipInfo [] rels);

        /// <summary>
        /// Updates an existing peer relationship.
        /// </summary>
        /// <param name="rel">
        /// Peer relationship info representing the updated values
        /// </param>
        void UpdatePeerRelationship(IYAPeerRelationshipInfo rel);

        /// <summary>
        /// Validates a peer relationship. The object must contain valid values for AdminPortOfPeer,
        /// IPAddressOfPeer, GroupNameForOriginator.
        /// </summary>
        /// <remarks>
        /// For an add operation the GUID and ServerGUID parameters of rel are irrelvant, as they will be 
        /// updated by this method.
        /// </remarks>
        /// <param name="rel">The peer relationship that validation is performed against</param>
        /// <param name="errMsg">Error message that would have to be shown to the user if any.</param>
        /// <returns>true if valid peer relationship, otherwise false</returns>
        bool ValidatePeerRelationship(IYAPeerRelationshipInfo rel, ref string errMsg);
    }
}
