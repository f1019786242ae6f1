// Stand-in for the YA server's corporate directory (YAServer/CorporateDirectoryService): hands out the
// contacts of its data file with their groups when the file changed after the caller's last update,
// and gives the caller the file's time as its new update time.
using System;
using SyriFen.CorporateDirectory;

namespace Stubs.YALoginServer
{
	public class CorporateDirectoryService : MarshalByRefObject, ICorporateDirectory
	{
		private readonly YAServerData data;

		public CorporateDirectoryService(YAServerData data)
		{
			this.data = data;
		}

		public IContactMembership[] GetCorporateDirectoryWithNewContact(ref DateTime updateTime)
		{
			if (updateTime >= data.Changed)
				return new IContactMembership[0];
			updateTime = data.Changed;
			return (IContactMembership[])data.Memberships.ToArray(typeof(IContactMembership));
		}

		public object[] GetCorporateDirectory(ref DateTime updateTime) { throw new NotSupportedException(); }
		public IContactMembership[] GetManagedCorporateDirectoryWithNewContact(ref DateTime updateTime) { throw new NotSupportedException(); }

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
