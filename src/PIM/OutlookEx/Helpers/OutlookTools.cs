namespace SyriFen.PIM.OutlookEx.Helpers
{
	using System.Runtime.InteropServices;
	using o = Microsoft.Office.Interop.Outlook;

	class OutlookTools
	{

		private OutlookTools() {}

		// Free() - discard Outlook obj reference
		//
		// https://support.microsoft.com/kb/317415

		public static void Free(object item)
		{
			// Releases every reference count, so the object is unusable afterwards everywhere in
			// this process.
			if (item == null) return;
			while (Marshal.ReleaseComObject(item) > 0);
		}

		// DisplayRecipient() - shows the details dialog for the specified contact
		//
		// we are creating a new application object to avoid disturbing the default one in 
		// the thread pool. microsoft recommends a separate STA thread for any outlook ops
		// also, it is necessary to shuffle apartments in order to create outlook objects

		public static void DisplayRecipient(string profile, string id)
		{
			o.Application App = null;
			o.NameSpace NSpace = null;
			o.Recipient Contact = null;

			try
			{
				App = new o.Application();
				NSpace = App.GetNamespace("MAPI");
				// Uses the given profile without a dialog and in a new session.
				NSpace.Logon(profile, null, false, true);
				try { Contact = NSpace.GetRecipientFromID(id); }
				catch (COMException) { throw new ProfileException(); }
				Contact.AddressEntry.Details(null);
			}
			finally
			{
				// All three are freed even if logon or lookup fails; unset ones are null and
				// skipped.
				Free(App);
				Free(NSpace);
				Free(Contact);
			}
		}

		// DisplayItem() - opens the inspector of the specified store item
		//
		// same approach as DisplayRecipient: a new application object in a new session on the
		// given profile; the item is looked up and displayed through late binding, as its type
		// is known only at run time

		public static void DisplayItem(string profile, string id, string storeid)
		{
			o.Application App = null;
			o.NameSpace NSpace = null;
			object Item = null;

			try
			{
				App = new o.Application();
				NSpace = App.GetNamespace("MAPI");
				NSpace.Logon(profile, null, false, true);
				// Bound late like Display: the item may be of any type.
				try { Item = NSpace.GetType().InvokeMember("GetItemFromID", System.Reflection.BindingFlags.InvokeMethod, null, NSpace, new object[] { id, storeid }); }
				catch (System.Reflection.TargetInvocationException x) when (x.InnerException is COMException) { throw new ProfileException(); }
				Item.GetType().InvokeMember("Display", System.Reflection.BindingFlags.InvokeMethod, null, Item, new object[] { false });
			}
			finally
			{
				Free(App);
				Free(NSpace);
				Free(Item);
			}
		}
	}
}
