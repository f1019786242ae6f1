/*
 * Describes one relationship with a peer: an identifying guid, whether it is two-way, the peer's
 * IP address and admin port, a group name for each side, and a server guid. Instances are compared
 * and hashed by guid alone and are cloned field by field. Every field is serialized under its own
 * name. Deserialization reads each field separately and keeps the field's declared default when
 * its entry is missing, so streams lacking some entries still load.
 */
using System;
using System.Runtime.Serialization;

namespace SyriFen.YA3 {
	[Serializable]
	public class YAPeerRelationshipInfo : IYAPeerRelationshipInfo, ICloneable, ISerializable {
		public YAPeerRelationshipInfo() {
			;
		}

		/// <summary>
		/// Field initializers run before this body, so each catch leaves the default declared at
		/// the bottom of the class rather than null or zero. For example, twoWay stays true and
		/// adminPortOfPeer stays 2114.
		/// </summary>
		public YAPeerRelationshipInfo(SerializationInfo info, StreamingContext context) {
			try {
				this.guid = info.GetString("guid");
			} catch (SerializationException) {
				// do nothing
				;
			}

			try {
				this.twoWay = info.GetBoolean("twoWay");
			} catch (SerializationException) {
				// do nothing
				;
			}

			try {
				this.ipAddressOfPeer = info.GetString("ipAddressOfPeer");
			} catch (SerializationException) {
				// do nothing, leave as default
				;
			}

			try {
				this.adminPortOfPeer = info.GetInt32("adminPortOfPeer");
			} catch (SerializationException) {
				// do nothing, leave as default
				;
			}

			try {
				this.groupNameForOriginator = info.GetString("groupNameForOriginator");
			} catch (SerializationException) {
				// do nothing, leave as default
				;
			}

			try {
				this.groupNameForPeer = info.GetString("groupNameForPeer");
			} catch (SerializationException) {
				// do nothing, leave as default
				;
			}

			try {
				this.serverGUID = info.GetString("serverGUID");
			} catch (SerializationException) {
				// do nothing, leave as default
				;
			}
		}

		/// <summary>
		/// The keys written here must match the names the deserialization constructor reads; if one
		/// is renamed, that field falls back to its default on load.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("guid", this.guid);
			info.AddValue("twoWay", this.twoWay);
			info.AddValue("ipAddressOfPeer", this.ipAddressOfPeer);
			info.AddValue("adminPortOfPeer", this.adminPortOfPeer);
			info.AddValue("groupNameForOriginator", this.groupNameForOriginator);
			info.AddValue("groupNameForPeer", this.groupNameForPeer);
			info.AddValue("serverGUID", this.serverGUID);
		}
		
		#region IYAPeerRelationshipInfo Members
		
		public string GUID {			
			get {
				return this.guid;
			}

			set {
				this.guid = value;
			}
		}

		public bool TwoWay {			
			get {
				return this.twoWay;
			}

			set {
				this.twoWay = value;
			}
		}

		public string IPAddressOfPeer {			
			get {
				return this.ipAddressOfPeer;
			}

			set {
				this.ipAddressOfPeer = value;
			}
		}

		public int AdminPortOfPeer {		
			get {
				return this.adminPortOfPeer;
			}

			set {
				this.adminPortOfPeer = value;
			}
		}

		public string GroupNameForOriginator {			
			get {
				return this.groupNameForOriginator;
			}

			set {
				this.groupNameForOriginator = value;
			}
		}

		public string GroupNameForPeer {			
			get {
				return this.groupNameForPeer;
			}

			set {
				this.groupNameForPeer = value;
			}
		}
		
		public string ServerGUID {
			get {
				return this.serverGUID;
			}

			set {
				this.serverGUID = value;
			}
		}
		#endregion


		#region ICloneable Members

		/// <summary>
		/// Copies all seven fields into a new instance. They are strings, a bool and an int, so the
		/// copy shares no mutable state with the original.
		/// </summary>
		public object Clone() {
			YAPeerRelationshipInfo yaPeerRelationshipInfo = new YAPeerRelationshipInfo();

			yaPeerRelationshipInfo.guid = this.guid;
			yaPeerRelationshipInfo.twoWay = this.twoWay;
			yaPeerRelationshipInfo.ipAddressOfPeer = this.ipAddressOfPeer;
			yaPeerRelationshipInfo.adminPortOfPeer = this.adminPortOfPeer;
			yaPeerRelationshipInfo.groupNameForOriginator = this.groupNameForOriginator;
			yaPeerRelationshipInfo.groupNameForPeer = this.groupNameForPeer;
			yaPeerRelationshipInfo.serverGUID = this.serverGUID;

			return yaPeerRelationshipInfo;
		}
		#endregion

		/// <summary>
		/// Hashes on the guid when one is set, and otherwise on the default object hash. The guid
		/// is null only if it was set or deserialized as null, since its default is an empty
		/// string.
		/// </summary>
		public override int GetHashCode() {
			if (this.guid != null)
				return this.guid.GetHashCode();

			return base.GetHashCode();
		}

		/// <summary>
		/// Two relationships are equal when their guids match by ordinal comparison, whatever their
		/// other fields hold. For example, two entries with guid "a" but ports 2114 and 80 are
		/// equal. A null argument or any other type gives false.
		/// </summary>
		public override bool Equals(object obj) {
			YAPeerRelationshipInfo yaPeerRelationshipInfo = obj as YAPeerRelationshipInfo;

			if (yaPeerRelationshipInfo == null)
				return false;

			return string.Equals(this.guid, yaPeerRelationshipInfo.guid);
		}

		private string guid = string.Empty;
		private bool twoWay = true;
		private string ipAddressOfPeer = string.Empty;
		private int adminPortOfPeer = 2114;
		private string groupNameForOriginator = string.Empty;
		private string groupNameForPeer = string.Empty;
		private string serverGUID = string.Empty;
	}
}
