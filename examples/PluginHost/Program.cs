// Example: the host program's part for each plug-in that another program loads (Internet Explorer,
// a web page, any COM client, Office, ACT!), in a few lines each, so the plug-in can be run against
// the running client. Each plug-in then reaches the client through its own code.
//   PluginHost dialbho PAGE.html             the browser loads the page and the helper rewrites it
//   PluginHost telephonyproxy NUMBER         a web page calls Commander.Dial and GetLastEvent and
//                                            listens for events
//   PluginHost pluginproxy dial|web|video|custom|running [NUMBER-OR-ADDRESS]
//   PluginHost smarttag "SENTENCE"           Word hands the sentence to the recognizer and runs the
//                                            action on each term it marked
//   PluginHost act DATABASE USER PASSWORD NUMBER
//                                            ACT! loads the plug-in and logs on; its export shows the
//                                            contacts to send, then the first contact's business phone
//                                            is changed to NUMBER, which the plug-in sends as an edit
using System;
using System.IO;
using System.Threading;
using Add_inExpress.Microsoft_Word_XP.SmartTags;

namespace PluginHost
{
	static class Program
	{
		static int Main(string[] args)
		{
			switch (args.Length > 1 ? args[0] : "")
			{
				case "dialbho":
					return DialBho(args[1]);
				case "telephonyproxy":
					return TelephonyProxy(args[1]);
				case "pluginproxy":
					return PluginProxy(args[1], args.Length > 2 ? args[2] : "");
				case "smarttag":
					return SmartTag(args[1]);
				case "act":
					return Act(args[1], args[2], args[3], args[4]);
				default:
					Console.Error.WriteLine("usage: PluginHost dialbho PAGE | telephonyproxy NUMBER | pluginproxy dial|web|video|custom|running [NUMBER-OR-ADDRESS] | smarttag SENTENCE | act DATABASE USER PASSWORD NUMBER");
					return 2;
			}
		}

		// Internet Explorer: loads the helper object, navigates, and prints the page as it then stands.
		static int DialBho(string page)
		{
			SHDocVw.WebBrowser browser = new SHDocVw.WebBrowser();
			new Elderix.DialBHO().SetSite(browser);
			object none = null;
			browser.Navigate(Path.GetFullPath(page), ref none, ref none, ref none, ref none);
			Console.WriteLine(Html((mshtml.IHTMLDOMNode)((mshtml.IHTMLDocument2)browser.Document).body));
			return 0;
		}

		static string Html(mshtml.IHTMLDOMNode node)
		{
			if (node.nodeName == "#text")
				return (string)node.nodeValue;
			mshtml.IHTMLElement element = (mshtml.IHTMLElement)node;
			object href = element.getAttribute("href", 0);
			string html = "<" + element.tagName.ToLowerInvariant() + (href is string ? " href=\"" + href + "\"" : "") + ">";
			mshtml.IHTMLDOMChildrenCollection children = (mshtml.IHTMLDOMChildrenCollection)node.childNodes;
			for (int i = 0; i < children.length; i++)
				html += Html((mshtml.IHTMLDOMNode)children.item(i));
			return html + "</" + element.tagName.ToLowerInvariant() + ">";
		}

		// A web page: scripts the Commander (a dial, then the last call event) and prints the events its
		// Listener raises for a while.
		static int TelephonyProxy(string number)
		{
			TelephonyProxy.Listener listener = new TelephonyProxy.Listener();
			listener.Ringback += (name, n) => Console.WriteLine("Ringback " + name + " " + n);
			listener.Offering += (name, n) => Console.WriteLine("Offering " + name + " " + n);
			listener.Connect += (name, n) => Console.WriteLine("Connect " + name + " " + n);
			listener.Disconnect += () => Console.WriteLine("Disconnect");
			TelephonyProxy.Commander commander = new TelephonyProxy.Commander();
			commander.Dial(number);
			commander.GetLastEvent();
			Thread.Sleep(5000);
			Environment.Exit(0);
			return 0;
		}

		// Any COM client of the plug-in proxy.
		static int PluginProxy(string member, string argument)
		{
			PluginProxy.CommunicationInitiator initiator = new PluginProxy.CommunicationInitiator();
			switch (member)
			{
				case "dial": initiator.Dial(argument); break;
				case "web": initiator.InviteToWebCollab(argument); break;
				case "video": initiator.InviteToVideoCollab(argument); break;
				case "custom": initiator.InviteToCustomCollab(argument); break;
				case "running": Console.WriteLine("IsYARunning: " + initiator.IsYARunning()); break;
				default: return 2;
			}
			Environment.Exit(0);
			return 0;
		}

		// Word: the recognizer marks terms through the site, and the action's verb runs on each.
		class Document : ISmartTagRecognizerSite
		{
			public string Text;

			public void CommitSmartTag(string SmartTagName, int Start, int Length)
			{
				string term = Text.Substring(Start - 1, Length);
				Console.WriteLine("Marked " + SmartTagName + ": " + term);
				new Elderix.YourAssistant.SmartTag.SmartTagActionImpl().InvokeVerb(1, "Word.Application", null, term);
			}
		}

		static int SmartTag(string sentence)
		{
			Document word = new Document();
			word.Text = sentence;
			new Elderix.YourAssistant.SmartTag.SmartTagRecognizerImpl().Recognize(sentence, 1033, word);
			return 0;
		}

		// ACT!: the plug-in is loaded and the user logs on; the export command's picker lists the
		// contacts (check some and press OK to send them), then, after Enter, an edit of the first
		// contact's field reaches the plug-in as ACT! raises it.
		static int Act(string database, string user, string password, string number)
		{
			Act.UI.ActApplication app = new Act.UI.ActApplication();
			new EvnoLia.Plugin().OnLoad(app);
			app.LogOn(database, user, password);
			app.ExecuteCommand("act-ui://com.act/application/menu/tools/export");
			// The user edits in ACT! once the client has imported the export (its "Import summary").
			Console.WriteLine("Press Enter to change the first contact's business phone");
			Console.ReadLine();
			Act.Framework.Contacts.Contact contact = app.ActFramework.Contacts.GetContacts(null)[0];
			app.SetCurrentContact(contact);
			contact.Fields["TBL_CONTACT.BUSINESS_PHONE"] = number;
			Console.WriteLine("Changed the business phone of " + contact.FullName + " to " + number);
			Thread.Sleep(3000);
			Environment.Exit(0);
			return 0;
		}
	}
}
