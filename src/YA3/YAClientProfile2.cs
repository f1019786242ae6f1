/*
 * Pairs account info with an optional license, both settable, and serializes them by hand under
 * the keys "yaAccountInfo" and "license". On deserialization each key is read in a separate try
 * block. An entry missing from the stream raises SerializationException, which leaves only that
 * field null while the other is still restored.
 */
using System;
using System.Runtime.Serialization;

using SyriFen.Licensing;

namespace SyriFen.YA3 {
	[Serializable]
	public class YAClientProfile2 : IYAClientProfile2, ISerializable {
		private IYAAccountInfo yaAccountInfo;

		private ILicense license;


		public YAClientProfile2(IYAAccountInfo yaAccountInfo) {
			this.yaAccountInfo = yaAccountInfo;
		}

		public YAClientProfile2(IYAAccountInfo yaAccountInfo, ILicense license) {
			this.yaAccountInfo = yaAccountInfo;
			this.license = license;
		}

		#region IYAClientProfile2 Members

		public IYAAccountInfo YAAccountInfo {
			get{return this.yaAccountInfo;}
			set{this.yaAccountInfo = value;}
		}

		public ILicense License {
			get {return this.license;}
			set {this.license = value;}
		}
		#endregion
	
		#region ISerializable Members
		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("yaAccountInfo", this.yaAccountInfo);
			// The license is read through the property, whose getter returns the field unchanged.
			info.AddValue("license", this.License);
		}

		protected YAClientProfile2(SerializationInfo info, StreamingContext context) {
			try {
				this.yaAccountInfo = info.GetValue("yaAccountInfo", typeof(IYAAccountInfo)) as IYAAccountInfo;
			} catch (SerializationException) {
				// do nothing, leave as null...
				;
			}

			try {
				this.License = info.GetValue("license", typeof(ILicense)) as ILicense;
			} catch (SerializationException) {
				// do nothing, leave as null...
			}
		}
		#endregion
	}
}
