// Stand-in for the YA server's own store: what the stand-in services hand out (USB device layouts,
// corporate directory contacts, call log entries, ACD settings) is read at start from one plain data
// file, one item a line, fields separated by '|'; blank lines and lines starting with '#' are skipped:
//   device|vendorId|vendorName|productId|productName|version|Action=button:usagePage:usageId;...
//   contact|presenceLogin|firstName|lastName|company|phone|email|groupDN[|collaborationLogin]
//   call|user|date|durationSeconds|Incoming/Outgoing/Missed|number|name|extension|callId
//   busyreason|code|label      callreason|code|label      acdgroup|groupDN|switchIP|first-last
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using SyriFen.Contacts;
using SyriFen.CorporateDirectory;
using SyriFen.HidService;
using SyriFen.Text;
using SyriFen.YA3.ACD;
using SyriFen.YA3.Calllog;

namespace Stubs.YALoginServer
{
	public class YAServerData
	{
		public readonly HidDeviceConfigurationsDictionary Devices = new HidDeviceConfigurationsDictionary();
		public readonly ArrayList Memberships = new ArrayList();
		public readonly ArrayList Calls = new ArrayList();
		public readonly ArrayList CallUsers = new ArrayList();
		public IACDSettings2 ACDSettings;
		public readonly DateTime Changed;

		public YAServerData(string fileName)
		{
			ACDSettings2 acd = new ACDSettings2(false);
			ArrayList callReasons = new ArrayList();
			ArrayList groups = new ArrayList();
			Changed = File.GetLastWriteTime(fileName);
			foreach (string line in File.ReadAllLines(fileName))
			{
				if (line.Trim().Length == 0 || line.StartsWith("#"))
					continue;
				string[] f = line.Split('|');
				switch (f[0])
				{
					case "device":
						HidButtonsDictionary buttons = new HidButtonsDictionary();
						foreach (string mapping in f[6].Split(';'))
						{
							string[] b = mapping.Split('=', ':');
							buttons[(HidButtonAction)Enum.Parse(typeof(HidButtonAction), b[0])] = new HidButtonControl(b[1], ushort.Parse(b[2]), ushort.Parse(b[3]));
						}
						Devices[new HidDeviceInformation(ushort.Parse(f[1]), f[2], ushort.Parse(f[3]), f[4], ushort.Parse(f[5]))] = buttons;
						break;
					case "contact":
						IContact contact = new Contact(-1, f[2], f[3], "", "", f[4]);
						contact.ContactType = ContactType.Corporate;
						contact.Phones = new IPhone[] { new Phone("Work", f[5]) };
						contact.Emails = new IEmail[] { new Email("Work", f[6]) };
						contact.Messengers = f.Length > 8 && f[8].Length > 0
							? new IPresenceContact[] { new PresenceContactBase("WiredRed", f[1], PresenceProvider.WiredRed), new PresenceContactBase("Collaboration", f[8], PresenceProvider.Collaboration) }
							: new IPresenceContact[] { new PresenceContactBase("WiredRed", f[1], PresenceProvider.WiredRed) };
						Memberships.Add(new ContactMembership(contact, new string[] { f[7] }));
						break;
					case "call":
						CallUsers.Add(f[1]);
						Calls.Add(new CallLogEntry2(f[8], DateTime.Parse(f[2], CultureInfo.InvariantCulture), StringTools.ExtractNumber(f[5]), f[5], f[6],
							(CallType)Enum.Parse(typeof(CallType), f[4]), int.Parse(f[3]), f[7]));
						break;
					case "busyreason":
						acd.BusyReasons[int.Parse(f[1])].Label = f[2];
						break;
					case "callreason":
						callReasons.Add(new Reason(f[1], f[2]));
						break;
					case "acdgroup":
						string[] range = f[3].Split('-');
						groups.Add(new ACDGroup(f[1], f[2], new IAgentRange[] { new AgentRange(int.Parse(range[0]), int.Parse(range[1])) }));
						break;
				}
			}
			acd.CallReasons = (IReason[])callReasons.ToArray(typeof(IReason));
			acd.ACDGroups = (IACDGroup[])groups.ToArray(typeof(IACDGroup));
			ACDSettings = acd;
		}
	}
}
