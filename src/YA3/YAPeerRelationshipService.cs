namespace SyriFen.YA3
{
    /// <summary>
    /// Sent with change notifications so peers apply the same change.
    /// </summary>
    public enum PeerRelationshipOperation
    {
        Add,
        Remove,
        Update
    }

    /// <summary>
    /// Interface definition for peer relationships
    /// </summary>
    public interface IYAPeerRelationshipService 
    {

        /// <summary>
        /// Event that indicates that a change has happened to the peer listing.
        /// </summary>
        event YAPeerRelationshipChangedEventHandler Changed;

        /// <summary>
        /// Gets all the peer relationships in the system
        /// </summary>
        /// <returns>Returns all the peer relationships in the system</returns>
        IYAPeerRelationshipInfo [] GetAllPeerRelationships();

        /// <summary>
        /// Retrieves the peer relationship info corresponding to the peer directory server.
        /// </summary>
        /// <param name="IPAddressOfPeer">The IP address of the peer.</param>
        /// <returns>A <see cref="YAPeerRelationshipInfo"/> object that holds the corresponding information</returns>
        IYAPeerRelationshipInfo GetPeerRelationship(string IPAddressOfPeer);

        /// <summary>
        /// Adds a peer relationship to the underlying database.
        /// </summary>
        /// <param name="rel">Peer relationship information that must be added.</param>
        /// <param name="fromPeer">
        /// If set to false, hints the service that this ia an indication from the client to add this peer. If set to true
        /// it is a message from the peer directory server indicating that they had a corresponding peer relationship set up with
        /// us, and that we should be aware that we can see them.
        /// </param>
        void AddPeerRelationship(IYAPeerRelationshipInfo rel, bool fromPeer);

        /// <summary>
        /// Removes the set of peer relationships from the underlying database.
        /// </summary>
        /// <param name="rels">An array of YAPeerRelationshipInfo objects corresponding to the peer relationships
        /// that must be removed.</param>
        /// <param name="fromPeer">
        /// If set to false, hints the service that this ia an indication from the client to remove this peer. If set to true
        /// it is a message from the peer directory server indicating that they had removed a corresponding peer relationship
        /// with us, and so we should be aware that we can no longer see them.
        /// </param>
        void RemovePeerRelationships(IYAPeerRelationshipInfo [] rels, bool fromPeer);

        /// <summary>
        /// Updates an existing peer relationship.
        /// </summary>
        /// <param name="rel">Peer relationship info representing the updated values</param>
        /// <param name="fromPeer">
        /// If set to false, hints the service that this ia an indication from the client to update this peer. If set to true
        /// it is a message from the peer directory server indicating that they have updated the corresponding peer relationship
        /// object managed by them and so we should automatically update our peer relationship.
        /// </param>
        void UpdatePeerRelationship(IYAPeerRelationshipInfo rel, bool fromPeer);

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
		/// <param name="fromPeer">
		/// If set to false this API would assume that it is being called from the client that is trying to add or update a
		/// peer relationship. It would therefore peer back to the peer server specified in rel to validate the same info
		/// If set to true it would assume that the peer directory server is trying to validate that a corresponding
		/// relationship with it and an already specified relationship is valid
		/// </param>
        /// <returns>true if valid peer relationship, otherwise false</returns>
        bool ValidatePeerRelationship(IYAPeerRelationshipInfo rel, ref string errMsg, bool fromPeer);

        /// <summary>
        /// Name reserved for this server's own directory, so peer group names must not clash with
        /// it.
        /// </summary>
        void SetReservedCorporateDirectoryName(string name);
    }
}
