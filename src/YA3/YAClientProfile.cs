/*
 * Pairs a client's startup settings with an optional license, both settable, and serializes them
 * by hand under the keys "yaStartupSettings" and "license". The protected constructor rebuilds an
 * instance from that data. Each entry is read in its own try block, so a stream lacking one entry
 * still restores the other, and the missing field stays null.
 */
using System;
using System.Runtime.Serialization;

using SyriFen.Licensing;

namespace SyriFen.YA3 {
	[Serializable]
	public class YAClientProfile : IYAClientProfile, ISerializable {
		private IYAStartupSettings yaStartupSettings;

		private ILicense license;


		public YAClientProfile(IYAStartupSettings yaStartupSettings) {
			this.yaStartupSettings = yaStartupSettings;
		}

		public YAClientProfile(IYAStartupSettings yaStartupSettings, ILicense license) {
			this.yaStartupSettings = yaStartupSettings;
			this.license = license;
		}

		#region IYAClientProfile Members

		public IYAStartupSettings YAStartupSettings {
			get{return this.yaStartupSettings;}
			set{this.yaStartupSettings = value;}
		}

		public ILicense License {
			get {return this.license;}
			set {this.license = value;}
		}
		#endregion
		
		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("yaStartupSettings", this.yaStartupSettings);
			info.AddValue("license", this.License);
		}

		protected YAClientProfile(SerializationInfo info, StreamingContext context) {
			try {
				this.yaStartupSettings = info.GetValue("yaStartupSettings", typeof(IYAStartupSettings)) as IYAStartupSettings;
			} catch (SerializationException) {
				// do nothing, leave as null...
				;
			}

			try {
				// This goes through the License setter, which only stores the value, so it has the
				// same effect as assigning the field directly.
				this.License = info.GetValue("license", typeof(ILicense)) as ILicense;
			} catch (SerializationException) {
				// do nothing, leave as null...
			}
		}
		#endregion
	}
}
