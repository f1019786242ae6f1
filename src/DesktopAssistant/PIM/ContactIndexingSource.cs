/*
 * Feeds contacts from a list of address book locations into a PIMIndex, one contact per
 * GetNextContact call. Init resolves each location in a PIMView and queues its folder on a
 * ContactIterator, and Close disposes both. If the view raises SourceClosing, the whole index run
 * is cancelled. GetContactByID works on its own temporary view, apart from the iteration.
 */
using System;
using System.Xml.XPath;

using SyriFen.Application;
using SyriFen.Library;
using SyriFen.Contacts;
using SyriFen.PIM;
using SyriFen.PIMSearch;
using SyriFen.Search.Engine;
using SyriFen.Search.PIMSearch;

namespace SyriFen.DesktopAssistant.PIM
{
	public class ContactIndexingSource: PIMDataSource
	{
		private readonly PIMIndex index;
		private readonly ContactLocationList locations;
		
		private PIMView view;
		private ContactIterator iterator;
		
		private void OnSourceClosing(object sender, PIMViewEventArgs e)
		{
			index.CancelIndexing();
		}
		
		public ContactIndexingSource(PIMIndex index, ContactLocationList locations)
		{
			this.index=index;
			this.locations=locations;
		}
		
		public override bool Init()
		{
			view=new PIMView();
			view.SourceClosing+=new PIMViewEventHandler(OnSourceClosing);

			iterator=new ContactIterator();
			foreach(ContactLocation loc in locations){
				// The cast sits outside the try, so a location whose Data is not a NodeInfo throws
				// instead of being skipped.
				NodeInfo data=(NodeInfo)loc.Data;
				try{
					IFolder folder=loc.Resolve(view);
					bool rec=data.IsRecursive;
					// A location that fails to resolve with a PIMException is logged and skipped,
					// and Init still returns true even when no location resolves.
					iterator.AddTask(folder, rec);
				}catch(PIMException ex){
					Log.LogException("ContactIndexingSource",ex);
					continue;
				}
			}
			return true;
		}

		public override void Close()
		{
			iterator.Dispose();
			view.Dispose();
		}
		
		public override PIMContact GetNextContact()
		{
			IAddressBookItem o=iterator.GetNext();
			if (o!=null){
				// Spaces are stripped from the item's own phone numbers before copying, so "030
				// 1234" is indexed as "0301234".
				foreach(Contacts.IPhone phone in ((Contacts.IContact)o).Phones) {
					phone.Number=phone.Number.Replace(" ", string.Empty);
				}
				PIMContact c=new PIMContact(((Contacts.IContact)o).ForeignKey);
				SyncTools.SyncContact(c, o);
				return c;
			}
			// Null marks the end of the iteration.
			return null;
		}
		
		public override PIMContact GetContactByID(string id)
		{
			using(PIMView view=new PIMView())
			{
				SyriFen.Contacts.IContact c=view.GetObject(id) as SyriFen.Contacts.IContact;
				if (c != null)
				{
					PIMContact contact=new PIMContact(c.ForeignKey);
					SyncTools.SyncContact(contact, c);
					return contact;
				}
			}
			return null;
		}
			
		public override bool ShowContact(string id)
		{
			return DisplayContactHelper.Display(id);
		}
	}
}
