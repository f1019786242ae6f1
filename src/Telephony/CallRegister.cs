/*
 * Keeps a process-wide table from call ids to a record of the lines on that call and a GUID string
 * for the call. Every method locks on the CallRegister type. The lock is reentrant, so the nested
 * ClearCallRegister calls do not block. Both register methods first remove the line from every
 * other call id and then add it under the requested id. After either call, the line appears only
 * under that id.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SyriFen.Telephony
{
    static class CallRegister
    {
        /// <summary>
        /// Keyed by the switch's call id. It is shared by all threads and touched only inside the
        /// lock on typeof(CallRegister).
        /// </summary>
        private static readonly Dictionary<uint, CallRegisterCall> callList = new Dictionary<uint, CallRegisterCall>();

        internal class CallRegisterCall
        {
            public readonly ArrayList lines = new ArrayList();
            /// <summary>
            /// Created once per record, so every line added to the same record gets the same string
            /// back.
            /// </summary>
            public readonly string guid = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Removes the line from every call except eventCallId and drops calls left with no lines.
        /// Keys are gathered first and removed afterwards, because removing from a Dictionary while
        /// enumerating its Keys throws.
        /// </summary>
        public static void ClearCallRegister(MitaiLine line, uint eventCallId)
        {
            lock (typeof(CallRegister))
            {
                var removeKeys = new List<uint>();
                foreach (uint callKey in callList.Keys)
                {
                    if (callKey != eventCallId)
                    {
                        callList[callKey].lines.Remove(line);
                        if (callList[callKey].lines.Count == 0)
                            removeKeys.Add(callKey);
                    }
                }
                foreach (uint removeKey in removeKeys)
                    callList.Remove(removeKey);
            }
        }

        /// <summary>
        /// The indexer overwrites any record already under eventCallId, so this always hands back a
        /// new GUID and drops the lines of the earlier record.
        /// </summary>
        public static string RegisterNewCall(MitaiLine line, uint eventCallId)
        {
            string guid;

            lock (typeof(CallRegister))
            {
                ClearCallRegister(line, eventCallId);
                CallRegisterCall call = new CallRegisterCall();
                callList[eventCallId] = call;
                if (!call.lines.Contains(line))
                    call.lines.Add(line);
                guid = call.guid;
            }
            return guid;
        }

        /// <summary>
        /// Reuses an existing record. For example, line A registering for 7 gets guid g, and line B
        /// registering for 7 also gets g. If A then registers for 9, A leaves 7 (B stays there) and
        /// 9 gets a new record.
        /// </summary>
        public static string RegisterCall(MitaiLine line, uint eventCallId)
        {
            string guid;

            lock (typeof(CallRegister))
            {
                ClearCallRegister(line, eventCallId);
                CallRegisterCall call;
                if (!callList.TryGetValue(eventCallId, out call))
                {
                    call = new CallRegisterCall();
                    callList.Add(eventCallId, call);
                }
               
                if (!call.lines.Contains(line))
                    call.lines.Add(line);
                
                guid = call.guid;
            }
            return guid;
        }
    }
}
