/*
 * Declares a call-log query for one user, filtered by a call id and a last call date, returning
 * ICallLogEntry2 records.
 */
using System;
using SyriFen.YA3.Calllog;
using SyriFen.Licensing;

namespace SyriFen.YA3 {
    public interface IYACallLogServerService2 {
		ICallLogEntry2[] GetEntries(string userId, string callid, DateTime lastCallDate);
	}
}
