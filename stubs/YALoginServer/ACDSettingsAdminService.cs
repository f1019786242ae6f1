// Stand-in for the YA server's ACD settings (SyriFen.YA.Admin/IACDSettings2AdminService): hands the
// client the busy and call reasons and ACD groups of its data file.
using System;
using SyriFen.YA3;
using SyriFen.YA3.ACD;

namespace Stubs.YALoginServer
{
	public class ACDSettingsAdminService : MarshalByRefObject, IACDSettings2AdminService
	{
		private readonly YAServerData data;

		public ACDSettingsAdminService(YAServerData data)
		{
			this.data = data;
		}

		public IACDSettings2 GetACDClientSettings2()
		{
			return data.ACDSettings;
		}

		public void SubscribeToChanges(ACDSettings2AdminEventSink sink) { throw new NotSupportedException(); }
		public void UnSubscribeToChanges(ACDSettings2AdminEventSink sink) { throw new NotSupportedException(); }
		public void SetACDSettings2(IACDSettings2 settings) { throw new NotSupportedException(); }
		public IACDSettings2 GetACDSettings2() { throw new NotSupportedException(); }

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
