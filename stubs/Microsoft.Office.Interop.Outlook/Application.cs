// Stand-in for Microsoft.Office.Interop.Outlook.Application (Outlook automation). Outlook cannot run
// here; every Application shares one MAPI NameSpace, the Outlook store, whose folders and recipients
// a test or the host fills.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	public class Application
	{
		private static readonly NameSpace mapi = new NameSpace();
		private static readonly Explorer explorer = new Explorer();

		/// <summary>
		/// The store shared by every Application, as the one running Outlook is.
		/// </summary>
		public static NameSpace Store
		{
			get { return mapi; }
		}

		/// <summary>
		/// The one Outlook window, shared by every Application as the store is.
		/// </summary>
		public Explorer ActiveExplorer()
		{
			return explorer;
		}

		public NameSpace GetNamespace(string Type)
		{
			if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase))
				throw new COMException("Unknown namespace " + Type);
			return mapi;
		}
	}
}
