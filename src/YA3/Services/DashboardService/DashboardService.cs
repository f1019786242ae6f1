using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.BootStrapper;
using System.Runtime.CompilerServices;

namespace SyriFen.YA3.Services.DashboardService {
	/// <summary>
	/// StoreService must boot first, because Initialize looks it up to read the saved groups.
	/// </summary>
	[Bootable(BootableType.Service), Prerequisite("SyriFen.Framework.StoreService")]
	public class DashboardService : StandardService, IBootable {
		private event EventHandler dashboardGroupsChangedEvent;
		SyriFen.Framework.StoreService storeService;
		Dictionary<string, DashboardGroup> dashboardGroups;
		/// <summary>
		/// Keyed by action Id. Registering an Id a second time replaces the earlier action.
		/// </summary>
		readonly Dictionary<string, IDashboardAction> registeredActions;

		// the singleton pattern
		static DashboardService instance;

		#region IBootable interface implementation

		string SyriFen.BootStrapper.IBootable.ID {
			get {
				return "Dashboard";
			}
		}

		void SyriFen.BootStrapper.IBootable.Initialize() {
			lock (this) {
				// The started flag makes repeated Initialize calls do nothing.
				if (!this.started) {
					// register default actions
					RegisterAction(new DialNumberAction());
					RegisterAction(new BrowseUrlAction());
					RegisterAction(new RunProgramAction());
					RegisterAction(new ExploreFolderAction());

					storeService = (StoreService)ServiceRegistry.Lookup(typeof(StoreService).FullName);

					// read store
					Dictionary<string, DashboardGroup> dashboardGroupsTmp =
						storeService[typeof(DashboardService).FullName + "::dashboardGroups"] as Dictionary<string, DashboardGroup>;
					// If nothing is stored yet, or the stored value is not this dictionary type,
					// the empty dictionary from the constructor is kept.
					if (dashboardGroupsTmp != null) {
						dashboardGroups = dashboardGroupsTmp;
					}

					// Registered only after the actions and groups are ready, so anything looking
					// the service up finds it usable.
					ServiceRegistry.Add(this.GetType().FullName, this);
					this.started = true;
				}
			}
		}

		void SyriFen.BootStrapper.IBootable.Shutdown() {
			lock (this) {
				if (this.started) {
					if (storeService != null) {
						// Groups are persisted only here, under the same key read in Initialize.
						// Changes are lost if Shutdown never runs.
						storeService[typeof(DashboardService).FullName + "::dashboardGroups"] = dashboardGroups;
					}

					// remove global registration
					ServiceRegistry.Remove(this.GetType().FullName);

					this.started = false;
				}
			}
		}
		#endregion

		/// <summary>
		/// Fires when a dashboard group is added or removed.
		/// </summary>
		public event EventHandler DashboardGroupsChanged {
			// Synchronized instance accessors lock on this, the same lock used by Initialize and
			// Shutdown.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				dashboardGroupsChangedEvent += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				dashboardGroupsChangedEvent -= value;
			}
		}

		/// <summary>
		/// Returns a list of all the DashboardGroups
		/// </summary>
		/// <returns>List of DashboardGroups</returns>
		public List<DashboardGroup> GetDashboardGroups() {
			// Callers get clones. Editing them changes nothing until they are passed back through
			// SetDashboardGroup.
			List<DashboardGroup> groups = new List<DashboardGroup>(dashboardGroups.Count);
			foreach (DashboardGroup group in dashboardGroups.Values) {
				groups.Add(group.Clone());
			}
			return groups;
		}

		/// <summary>
		/// Sets a dashboard group, or adds it if it didn't already exist.
		/// </summary>
		/// <param name="group">Group to set in dashboard</param>
		public void SetDashboardGroup(DashboardGroup group) {
			if (group != null) {
				// A clone is stored, replacing any existing group with the same Id completely.
				dashboardGroups[group.Id] = group.Clone();
				if (dashboardGroupsChangedEvent != null) {
					dashboardGroupsChangedEvent(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Merges the items of a dashboard group into the existing group, or adds it if it didn't already exist
		/// </summary>
		/// <param name="group">Group to merge into dashboard</param>
		public void MergeDashboardGroup(DashboardGroup group) {
			if (group != null) {
				// add if it doesn't exist
				if (!dashboardGroups.ContainsKey(group.Id)) {
					// SetDashboardGroup raises the event itself, and it is raised again below, so
					// adding a new group notifies listeners twice.
					SetDashboardGroup(group);
				} else {
					DashboardGroup current = dashboardGroups[group.Id];
					foreach (DashboardItem item in group.Items) {
						// Only exact duplicates (same name, action and target) are skipped. New
						// items are appended to the stored group in place.
						if (!current.Items.Contains(item)) {
							current.Items.Add(item.Clone());
						}
					}
					// Once a merge leaves any items in the group, it is no longer singular.
					if (current.Items.Count > 0) {
						current.Singular = false;
					}
				}
				// alert listeners that something has changed
				if (dashboardGroupsChangedEvent != null) {
					dashboardGroupsChangedEvent(this, EventArgs.Empty);
				}
			}
		}
		/// <summary>
		/// Imports a DashboardGroup xml formatted file.
		/// </summary>
		/// <param name="filePath">Path to xml file</param>
		/// <returns>A DashboardGroup or null if it could not be imported</returns>
		public static DashboardGroup ImportDashboardGroup(string filePath) {
			XmlSerializer serializer = new XmlSerializer(typeof(DashboardGroup));
			TextReader r = File.OpenText(filePath);
			// Malformed XML or a different root element makes Deserialize throw rather than return
			// null.
			DashboardGroup group = serializer.Deserialize(r) as DashboardGroup;
			r.Close();
			return group;
		}

		/// <summary>
		/// Export a DashboardGroup to an xml file
		/// </summary>
		/// <param name="group">DashboardGroup to export</param>
		/// <param name="filePath">Path to output file</param>
		public static void ExportDashboardGroup(DashboardGroup group, string filePath) {
			XmlSerializer serializer = new XmlSerializer(typeof(DashboardGroup));
			// An existing file at this path is overwritten.
			StreamWriter w = File.CreateText(filePath);
			serializer.Serialize(w, group);
			w.Close();
		}

		/// <summary>
		/// Remove a DashboardGroup. 
		/// </summary>
		/// <param name="group">Group to remove. No exception if not found.</param>
		public void RemoveDashboardGroup(DashboardGroup group) {
			// Matching is by Id only, so the passed group's name and items need not match the
			// stored one.
			if (group != null && dashboardGroups.ContainsKey(group.Id)) {
				dashboardGroups.Remove(group.Id);
				if (dashboardGroupsChangedEvent != null) {
					dashboardGroupsChangedEvent(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Performs the action and raw value specified by the item.
		/// </summary>
		/// <param name="item">DashboardItem to execute</param>
		public void Execute(DashboardItem item) {
			// An unknown ActionId throws. Exceptions from the action itself pass through
			// unchanged.
			if (registeredActions.ContainsKey(item.ActionId)) {
				registeredActions[item.ActionId].PerformAction(item.Target);
			} else {
				throw new ApplicationException("The action associated with the Dashboard item is not registered.");
			}
		}

		/// <summary>
		/// Creates a String representing the descriptive value of this item.
		/// </summary>
		/// <param name="item">The item</param>
		/// <returns>A string describing the item</returns>
		public string BuildItemDescription(DashboardItem item) {
			string description;
			if (registeredActions != null  &&  registeredActions.ContainsKey(item.ActionId)) {
					// With verb V and target 555, this gives: V "555".
					description = registeredActions[item.ActionId].Verb + " \"" + item.Target + "\"";
				} else {
					// Items with an unregistered action are described by their raw target alone.
					description = item.Target;
				}
			return description;
		}

		/// <summary>
		/// Returns an action that has been registered by an Id.
		/// </summary>
		/// <param name="actionId">Id of action to find</param>
		/// <returns>IDashboardAction if found, null if not</returns>
		public IDashboardAction GetRegisteredAction(string actionId) {
			if (registeredActions.ContainsKey(actionId)) {
				return registeredActions[actionId];
			}
			return null;
		}

		/// <summary>
		/// Retruns a collection of registered actions
		/// </summary>
		/// <returns>Collection of registered IDashboardAction</returns>
		public ICollection<IDashboardAction> GetRegisteredActions() {
			IDashboardAction[] actions = new IDashboardAction[registeredActions.Count];
			// Returns a copy, so callers cannot add or remove registered actions through it.
			registeredActions.Values.CopyTo(actions, 0);
			return actions;
		}

		/// <summary>
		/// Registers an action with a unique identifier
		/// </summary>
		/// <param name="action">IDashboardAction to register</param>
		public void RegisterAction(IDashboardAction action) {
			registeredActions[action.Id] = action;
		}

		#region Constructors
		private DashboardService() {
			dashboardGroups = new Dictionary<string, DashboardGroup>();
			registeredActions = new Dictionary<string, IDashboardAction>();
		}

		/// <summary>
		/// Singleton instance
		/// </summary>
		public static DashboardService Instance {
			get {
				if (instance == null) {
					// Groups stay empty until Initialize loads the stored ones.
					instance = new DashboardService();
				}
				return instance;
			}
		}
		#endregion
	}
}
