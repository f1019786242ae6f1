/*
 * Handles telephony commands that arrive as dictionaries through a per-user mailslot. A "dial"
 * command passes its Number entry to DialImp on the main UI thread, and "hangup" runs directly.
 * Any other command name, or a null one, is ignored. A null or empty number shows an invalid-input
 * error instead of dialing.
 */
using System;
using System.Collections;
using System.Security.Principal;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.YA3.IPC;
using SyriFen.YA3.Services;

namespace SyriFen.YA3.MailslotClient {
	[MainUIThreadMember]
	[Bootable(BootableType.Module)]
	public class TSPHandler : AbstractMailslotMessageHandler {
		private delegate void DialDelegate(string number);

		private readonly TelephonyCommands telephonyCommands = new TelephonyCommands();

		public override string MailslotName {
			get {
				string s = WindowsIdentity.GetCurrent().Name;
				s = s.Substring(s.LastIndexOf("\\") + 1);
				return @"SyriFen\\TSP\\" + s + @"\\Local";
			}
		}

		protected override void ProcessCommand(IDictionary cmd) {
			string name = ToLower(cmd["Command"] as string);

			if(name == null) {
				return;
			}
			if(name.Equals("dial")) {
				string number = cmd["Number"] as string;
				App.MainUIThread.Execute(new DialDelegate(DialImp), number);
			} else if(name.Equals("hangup")) {
				telephonyCommands.Hangup();
			}
		}

		private void DialImp(string number) {
			if(number == null || number == String.Empty) {
				ErrorMessages.ShowInvalidError();
				return;
			}
			telephonyCommands.Dial(number);
		}
	}
}
