/*
 * Tracks which named requesters want the application offline and derives one offline flag from
 * them. Requests come in three kinds: non-persisting ones held only in memory, persisting ones
 * loaded from and saved to the store service under this type's full name, and deferred ones
 * recorded in a table and merged into the persisting list only when Dispose() runs. The flag turns
 * on at the first offline request and turns off once both the persisting and non-persisting lists
 * are empty, and each of these changes raises OfflineStateChanged asynchronously. State changes
 * lock on the instance, and the event accessors synchronize on the same instance.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using SyriFen.Utilities;
using SyriFen.Services;

namespace SyriFen.Application 
{
	/// <summary>
	/// Summary description for OfflineStateKeeper.
	/// </summary>
	public class OfflineStateKeeper
	{
		private bool disposed;

		private bool offline;
		private StoreService storeService;
		private Hashtable deferredOfflineRequests;
		private ArrayList nonpersistingOfflineRequesters;
		private ArrayList persistingOfflineRequesters;
		private OfflineStateChangedEventHandler offlineStateChangedHandler;

		public OfflineStateKeeper (StoreService storeService)
		{
			this.storeService = storeService;

			if (this.storeService[GetType().FullName] != null)
			{
				try
				{
					// The as-cast gives null when the stored value is not an ArrayList, and the
					// null check below then replaces it with an empty list.
					persistingOfflineRequesters = this.storeService[GetType().FullName] as ArrayList;
				}
				catch (Exception e)
				{
					Log.LogError("OfflineStateKeeper", "Problem getting stored list of offline requesters", e);
				}
			}

			if (persistingOfflineRequesters == null)
				persistingOfflineRequesters = new ArrayList();

			nonpersistingOfflineRequesters = new ArrayList();

			deferredOfflineRequests = new Hashtable();

			// Only requesters saved by an earlier Dispose() can start the keeper offline, and no
			// event is raised for this starting state.
			offline = (persistingOfflineRequesters.Count > 0);
		}

		~OfflineStateKeeper()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the explicit Dispose() path merges the deferred requests and writes the list back;
		/// the finalizer path just marks the object disposed. The merge updates the list but
		/// neither changes the offline flag nor raises an event.
		/// </summary>
		private void Dispose (bool disposing)
		{
			lock (this)
			{
				if (!this.disposed)
				{			
					if (disposing)
					{
						//Flush the deferred requests
						foreach (string key in deferredOfflineRequests.Keys)
						{
							// Each value is a boxed bool, where true asks for offline and false
							// for online; only the last deferred call per sender is kept.
							bool requestingOffline = (bool) deferredOfflineRequests[key];
							
							if (requestingOffline)
							{
								//The object is requesting offline mode.
								if (!persistingOfflineRequesters.Contains(key))
								{
									persistingOfflineRequesters.Add(key);
								}
							}
							else
							{
								//The object is requesting online mode.
								if (persistingOfflineRequesters.Contains(key))
								{
									persistingOfflineRequesters.Remove(key);
								}
							}
						}

						// The whole list is written under the same key the constructor reads, so
						// it is restored on the next construction.
						storeService[GetType().FullName] = persistingOfflineRequesters;
					}
				}
			
				this.disposed = true;
			}
		}

		/// <summary>
		/// Example: A asks offline (non-persist), so the flag goes true and an event fires; B asks
		/// offline (persist), so no event fires; A asks online, but B remains, so the flag stays
		/// true; B asks online (persist), so both lists are empty and the flag goes false with an
		/// event. An online request only removes the sender from the list chosen by persist.
		/// </summary>
		private void SetOffline (string sender, bool requestingOffline, bool persist)
		{
			lock (this)
			{
				if (requestingOffline)
				{
					//The object is requesting offline mode.
					if (persist)
					{
						if (!persistingOfflineRequesters.Contains(sender))
						{
							persistingOfflineRequesters.Add(sender);
						}
					}
					else if (!nonpersistingOfflineRequesters.Contains(sender))
					{
						nonpersistingOfflineRequesters.Add(sender);
					}

					if (!offline)
					{
						offline = true;
					
						//fire asynchronous event
						Events.RaiseAsync(this.offlineStateChangedHandler, new object[] {this, new OfflineStateChangedEventArgs(offline)});
					}
				}
				else
				{
					//The object is requesting online mode.
					if (persist)
					{
						if (persistingOfflineRequesters.Contains(sender))
						{
							persistingOfflineRequesters.Remove(sender);
						}
					}
					else if (nonpersistingOfflineRequesters.Contains(sender))
					{
						nonpersistingOfflineRequesters.Remove(sender);
					}

					// A sender in either list keeps the application offline.
					if (offline && 
						persistingOfflineRequesters.Count == 0 &&
						nonpersistingOfflineRequesters.Count == 0)
					{
						offline = false;

						//fire asynchronous event
						Events.RaiseAsync(this.offlineStateChangedHandler, new object[] {this, new OfflineStateChangedEventArgs(offline)});
					}
				}
			}
		}

		public void SetOffline (string sender, bool requestingOffline)
		{
			this.SetOffline(sender, requestingOffline, false);
		}

		public void SetPersistentOffline (string sender, bool requestingOffline)
		{
			this.SetOffline(sender, requestingOffline, true);
		}

		public void SetDeferredOffline (string sender, bool requestingOffline)
		{
			lock (this)
			{
				// This has no effect on the offline flag until Dispose() merges it.
				deferredOfflineRequests[sender] = requestingOffline;
			}
		}

		public bool IsOffline ()
		{
			bool isOffline;
			lock (this)
			{
				isOffline = this.offline;
			}
			return isOffline;
		}

		/// <summary>
		/// The synchronized accessors lock on the instance, the same lock that SetOffline and
		/// Dispose use.
		/// </summary>
		public event OfflineStateChangedEventHandler OfflineStateChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.offlineStateChangedHandler += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.offlineStateChangedHandler -= value; }
		}

		public StringCollection GetOfflineRequesters()
		{
			// The names are copied into a new collection, so changes to the result do not alter
			// the keeper's lists.
			StringCollection offlineRequesters = new StringCollection();

			foreach (string requester in this.nonpersistingOfflineRequesters)
			{
				offlineRequesters.Add(requester);
			}
			
			return offlineRequesters;
		}

		public StringCollection GetPersistentOfflineRequesters()
		{
			StringCollection offlineRequesters = new StringCollection();

			foreach (string requester in this.persistingOfflineRequesters)
			{
				offlineRequesters.Add(requester);
			}
			
			return offlineRequesters;
		}

		public StringCollection GetDeferredOfflineRequesters()
		{
			StringCollection offlineRequesters = new StringCollection();

			// The deferred table is filtered by its stored bool; GetDeferredOnlineRequesters below
			// returns the complementary set.
			foreach (string requester in this.deferredOfflineRequests.Keys)
			{
				if ((bool) this.deferredOfflineRequests[requester])
				{
					offlineRequesters.Add(requester);
				}
			}
			
			return offlineRequesters;
		}

		public StringCollection GetDeferredOnlineRequesters()
		{
			StringCollection offlineRequesters = new StringCollection();

			foreach (string requester in this.deferredOfflineRequests.Keys)
			{
				if (!(bool) this.deferredOfflineRequests[requester])
				{
					offlineRequesters.Add(requester);
				}
			}
			
			return offlineRequesters;
		}
	}
}
