// Stand-in for the YA server's call log (YAServer/YACallLogServerService2): hands a user the call log
// entries its data file holds for that user, those after the given date.
using System;
using System.Collections;
using SyriFen.YA3;
using SyriFen.YA3.Calllog;

namespace Stubs.YALoginServer
{
	public class CallLogServerService : MarshalByRefObject, IYACallLogServerService2
	{
		private readonly YAServerData data;

		public CallLogServerService(YAServerData data)
		{
			this.data = data;
		}

		public ICallLogEntry2[] GetEntries(string userId, string callid, DateTime lastCallDate)
		{
			ArrayList entries = new ArrayList();
			for (int i = 0; i < data.Calls.Count; i++)
			{
				ICallLogEntry2 entry = (ICallLogEntry2)data.Calls[i];
				if ((string)data.CallUsers[i] == userId && entry.Date > lastCallDate)
					entries.Add(entry);
			}
			return (ICallLogEntry2[])entries.ToArray(typeof(ICallLogEntry2));
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}
