/*
 * Builds dotted event-name strings for PBX disconnect, connect, status-change and logout events,
 * each starting from one shared base prefix. Each builder appends its optional qualifiers (PBX
 * address, extension or login name) only when they are non-empty, so a caller with no qualifier
 * gets the bare base name. The status-change name also comes in two prefixed forms that wrap the
 * plain builder.
 */
using System;

namespace SyriFen.Telephony.MiTai
{
    public class Globals
    {
        public class Events
        {
            static String MiTaiBase = "SyriFen.Telephony.MiTai";
            static String PbxDiconnected = MiTaiBase + ".PbxDiconnected";
            static String PbxConnected = MiTaiBase + ".PbxConnected";
            static String StatusChanged = MiTaiBase + ".StatusChanged";
            static String Logout = MiTaiBase + ".Logout";

            public static string GetPbxDisconnectedEventName(string pbxIp)
            {
                if(String.IsNullOrEmpty( pbxIp) == true)
                    return PbxDiconnected;

                return PbxDiconnected + "." + pbxIp;
            }
            public static string GetPbxConnectedEventName(string pbxIp)
            {
                if (String.IsNullOrEmpty(pbxIp) == true)
                    return PbxConnected;

                return PbxConnected + "." + pbxIp;
            }
            public static string GetStatusChangedEventName(string pbxIp, string extension)
            {
                // Null is turned into "" so that the Length checks below never dereference null.
                if (String.IsNullOrEmpty(pbxIp) == true)
                    pbxIp = "";

                if (String.IsNullOrEmpty(extension) == true)
                    extension = "";

                if (pbxIp.Length > 0)
                    pbxIp = "." + pbxIp;

                if (extension.Length > 0)
                    extension = "." + extension;

                return StatusChanged + pbxIp + extension;
            }
            /// <summary>
            /// The prefix goes in front of the whole name, giving
            /// "v2.SyriFen.Telephony.MiTai.StatusChanged…". This name therefore does not start with
            /// the base namespace string.
            /// </summary>
            public static string  GetStatusChangedEventName2(string pbxIp, string extension)
            {
                return "v2" + "." + GetStatusChangedEventName(pbxIp, extension);
            }
            /// <summary>
            /// Works like the v2 variant, putting "Lite." in front of the full name, so it too does
            /// not start with the base namespace string.
            /// </summary>
            public static string  GetStatusChangedEventNameLite(string pbxIp, string extension)
            {
                return "Lite" + "." + GetStatusChangedEventName(pbxIp, extension);
            }
            /// <summary>
            /// A null or empty login gives the bare logout name; "jdoe" gives
            /// "SyriFen.Telephony.MiTai.Logout.jdoe".
            /// </summary>
            public static string GetLogoutEventName(string loginName)
            {
                if (String.IsNullOrEmpty(loginName) == true)
                    loginName = "";

                if (loginName.Length > 0)
                    loginName = "." + loginName;

                return Logout + loginName;
            }
        }
    }
}
