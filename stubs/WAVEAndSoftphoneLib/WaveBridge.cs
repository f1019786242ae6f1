// Stand-in for the sound and softphone COM library WAVEAndSoftphoneLib: Mono cannot create its
// classes, so the build step WaveRetarget.targets points the client's "new HxWave2Class()",
// "new SoundPlayer2Class()" and "new SoftphoneClass()" at Create, which answers the library's coclass
// interface from a plain object by member name (see stubs/ComBridge.cs): Wave (the sound devices),
// SoundPlayer and Softphone. A list of device names comes back as the library's IHxVARIANTCollection;
// what the softphone raises goes to the handlers the client added to the interface's events. SyriFen.ElderixSoftphone's
// and SyriFen.Telephony's Marshal.ReleaseComObject calls come to ReleaseComObject.
using System;
using System.Runtime.InteropServices;

namespace Stubs.WAVEAndSoftphoneLib
{
	public class WaveBridge : ComBridge
	{
		private WaveBridge(Type clientInterface, object target)
			: base(clientInterface, target)
		{
		}

		/// <summary>The object of the coclass interface (HxWave2, SoundPlayer2 or Softphone).</summary>
		public static object Create(RuntimeTypeHandle coclassInterface)
		{
			Type type = Type.GetTypeFromHandle(coclassInterface);
			if (type.Name == "HxWave2")
				return new WaveBridge(type, new Wave()).GetTransparentProxy();
			if (type.Name == "SoundPlayer2")
				return new WaveBridge(type, new SoundPlayer()).GetTransparentProxy();
			Softphone softphone = new Softphone();
			WaveBridge bridge = new WaveBridge(type, softphone);
			softphone.Raised += bridge.Raise;
			return bridge.GetTransparentProxy();
		}

		/// <summary>Marshal.ReleaseComObject for the library's classes: a stand-in holds no COM object to release.</summary>
		public static int ReleaseComObject(object o)
		{
			return Marshal.IsComObject(o) ? Marshal.ReleaseComObject(o) : 0;
		}

		/// <summary>Device names as the library's collection; numbers as the type asked for.</summary>
		protected override object Convert(object value, Type type)
		{
			if (value is DeviceNames)
				return new WaveBridge(this.clientInterface.Assembly.GetType("WAVEAndSoftphoneLib.IHxVARIANTCollection", true), value).GetTransparentProxy();
			if (value is IConvertible && type.IsPrimitive)
				return System.Convert.ChangeType(value, type);
			return value;
		}
	}
}
