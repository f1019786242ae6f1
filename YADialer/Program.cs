/*
 * Joins the command-line arguments into one dial string, strips an optional dialfromya: URL
 * prefix, and passes the rest to MailslotClientTool as a Dial command. Localized warnings from the
 * Messages resources report a failed install check or a failed send.
 */
using System;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using SyriFen.YA3.Services.MailslotClientService;
using System.Resources;

namespace MeltaFen.YADialer
{
	class Program
    {
        [STAThread]
		public static void Main(string[] args) {
			if (args==null || args.Length==0) return;

			StringBuilder sb = new StringBuilder(args[0]??string.Empty);
			for (int i=1; i<args.Length; i++) sb.Append(" "+args[i]??string.Empty);
			string arg = sb.ToString();

			string urlprefix = @"dialfromya:";
			if (arg.StartsWith(urlprefix, StringComparison.InvariantCultureIgnoreCase)) {
				arg = arg.Substring(urlprefix.Length).Trim(new char[]{'/'});
			}
			if (arg==string.Empty) return;

            if (!MailslotClientTool.IsYAInstalled()) {
				ResourceManager rm = new ResourceManager("MeltaFen.YADialer.Messages", Assembly.GetExecutingAssembly());
                MessageBox.Show(rm.GetString("warningyaremoved"), rm.GetString("warning"));
				return;
			}

			// False here covers any failure to open or write the mailslot.
			if (!MailslotClientTool.SendCommand(MailslotClientTool.Command.Dial, arg)) {
				ResourceManager rm = new ResourceManager("MeltaFen.YADialer.Messages", Assembly.GetExecutingAssembly());
                MessageBox.Show(rm.GetString("warningyanotrunning"), rm.GetString("warning"));
			}
		}
    }
}
