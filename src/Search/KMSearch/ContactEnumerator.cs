/*
 * Walks all contacts in two phases: first the array from the contact manager, then, once that is
 * used up, the contacts pulled one at a time from the active PIM data source, if there is one.
 * Init must succeed before GetNextContact is called, and Close releases the PIM source.
 */
namespace SyriFen.Search.KMSearch
{
	using System;
	using SyriFen.Application;
	using SyriFen.Contacts;
	using SyriFen.Search.Engine;
	using SyriFen.Search.PIMSearch;

	public class ContactEnumerator
	{
		private readonly ContactManager contactManager;
		private readonly PIMIndex pimIndex;

		private bool isInitialized = false;

		private IContact[] ya_contacts = null;
		private int ya_index = -1;

		private PIMDataSource activePIM = null;


		public ContactEnumerator (PIMIndex pimIndex, ContactManager contactManager)
		{
			this.contactManager = contactManager;
			this.pimIndex = pimIndex;
		}


		/// <summary>
		/// Reports failure as false instead of throwing, and a second call also returns false. The
		/// PIM source is started with Init when it allows concurrent access, and with InitSTA
		/// otherwise.
		/// </summary>
		public bool Init ()
		{
			bool success = false;

			try 
			{
				if (isInitialized)
				{
					throw new System.ApplicationException ("Contact Enumerator Already Initialized");
				}

				ya_contacts = contactManager.GetContacts (null);
				ya_index = 0;

				string activePIMIndex = pimIndex.ActivePIMIndex;
				// An empty index name means there is no active PIM, so only the contact manager's
				// contacts are enumerated.
				if (activePIMIndex != "")
				{
					IDataSourceParameters parms = pimIndex.GetPIMDataSourceParameters (activePIMIndex);
					IDataSourceFactory factory = pimIndex.GetDataSourceFactory (activePIMIndex);

					activePIM = factory.CreateDataSource (parms) as PIMDataSource;
					if(activePIM == null)
					{
						throw new System.ApplicationException("Initialization of PIM data source failed");
					}

					if (activePIM.AllowConcurrentAccess)
					{
						if (! activePIM.Init())
						{
							throw new System.ApplicationException("Initialization of PIM data source failed");
						}
					}
					else if (! activePIM.InitSTA(null))
					{
						throw new System.ApplicationException("Initialization of PIM data source failed");
					}
				}


				isInitialized = true;
				success = true;
			}
			catch(System.Exception e)
			{
				Log.LogWarning("ContactEnumerator", "Exception caught on initializing contact enumerator:" + e.Message);
			}

			return success;
		}

		public IContact GetNextContact ()
		{
			IContact result = null;

			// Relies on Init having filled ya_contacts. Once the array is used up and there is no
			// PIM source, the result is null.
			if (ya_index < ya_contacts.Length)
			{
				result = ya_contacts[ya_index];
				ya_index++;
			}
			else if (activePIM != null)
			{
				result = activePIM.GetNextContact();
			}

			return result;
		}


		public void Close ()
		{
			if (activePIM != null)
			{
				activePIM.Close();
			}
		}
	}
}
