using System;

namespace SyriFen.YA3
{
    /// <summary>
    /// GUID and ServerGUID are filled in during validation when a relationship is added, so callers
    /// need not set them.
    /// </summary>
    public interface IYAPeerRelationshipInfo : ICloneable
    {
        /// <summary>
        /// The Globally Unique Identifier of the peer relationship across the network. This is used to uniquely identify relationships
        /// that are sent out during change notifications, and also for replication
        /// </summary>
        string GUID {get;set;}

        /// <summary>
        /// Indicates if the relationship is two way; i.e. if the server has to automatically create a corresponding peer relationship
        /// object on the peer and let them know that they can see this server
        /// </summary>
        bool TwoWay {get;set;}

        /// <summary>
        /// The GUID of the server that originated this peer relationship. This is used for replication.
        /// </summary>
        string ServerGUID{get;set;}

        /// <summary>
        /// IP address of the peer directory server with which this directory server should peer.
        /// </summary>
        string IPAddressOfPeer{get;set;}
		
        /// <summary>
        /// The admin port of the peer directory server. This is the port as defined in the administration console
        /// of the peer server. 
        /// </summary>
        int AdminPortOfPeer{get;set;}

        /// <summary>
        /// The group name of the originator; this name will be applied to all the contacts originating from the
        /// originator of the relationship.
        /// </summary>
        string GroupNameForOriginator{get;set;}

        /// <summary>
        /// The group name of the peer; this name will be applied to all the contects originating from the peer server.
        /// </summary>
        string GroupNameForPeer{get;set;}
    }
}
