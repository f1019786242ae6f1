/*
 * Fetches call log entries from the server proxy for the current user's full name, a call id and a
 * last call time, logging the user name first.
 */
using System;
using SyriFen.Application;
using SyriFen.Library;
using SyriFen.Contacts;
using SyriFen.YA3.Calllog;

namespace SyriFen.YA3.Services.CallLogService {
	internal class CallLogSynchronizer {

		private CallLogSynchronizer() {
		}

		public static SyriFen.YA3.Calllog.ICallLogEntry2[] Synchronize(string callid, DateTime lastCallTime) {
			// call web services to get call log data
			string userID = SyriFen.Application.Environment.CurrentUserFullName;
		    Log.LogInfo("CallLogSynchronizer" , "Calling server with following credentials: " + userID);
			return CallLogServerProxy.GetEntries(userID, callid, lastCallTime);
		}
	}
}
