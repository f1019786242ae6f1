using System;
using System.Windows.Forms;

using SyriFen.Contacts;
using SyriFen.Framework;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	public partial class ContactListViewController
	{
		/// <summary>
		/// The contacts service raises PIMChanged off the UI thread, so the list is rebuilt on the
		/// main UI thread, as for a forced update. A controller not yet shown in a view has
		/// nothing to redraw.
		/// </summary>
		protected void OnPIMChanged(object sender, PIMChangedEventArgs args)
		{
			if (View == null)
				return;

			App.MainUIThread.Execute(new MethodInvoker(Update));
		}
	}
}
