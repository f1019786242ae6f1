/*
 * Supplies a list view with call history, keeping one list of at most 20 rows for each of the
 * missed, incoming and outgoing call types. The displayed list is filled from the call log service
 * newest first, and a call that matches an existing row adds to that row's count instead of adding
 * a new row. Call log and settings change events reach the controller through a small nested Form
 * that forwards them. Each handler locks the controller, returns if it has been disposed, reloads
 * a list and refreshes the view. The overridden row accessors always read whichever list is
 * currently displayed.
 */
using System;
using SyriFen.Controls.ListViewControl;
using static SyriFen.Framework.App;
using SyriFen.Application;
using System.Windows.Forms;

namespace SyriFen.YA3.Shutters.HistoryShutter
{
#region HistoryListViewController
		public class HistoryListViewController: ListViewController, IDisposable
		{
			private SyriFen.YA3.Calllog.CallLogService callLogService;
			private AppSettingsService appSettings;
			/// <summary>
			/// Receives the event subscriptions; it is created only once the call log service has
			/// been found.
			/// </summary>
			private readonly HistoryListViewControllerForm syncForm;
			
			/// <summary>
			/// Which list to display.  Currently only one list can be viewed at a time.
			/// </summary>
			public SyriFen.YA3.Calllog.CallType DisplayedList
			{
				get { return displayedCallListType; }
				set { SetDisplayList(value); }
			}
			/// <summary>
			/// Starts as Unspecified, which has no entry in the table, so the first assignment of a
			/// real type passes the inequality check in SetDisplayList and loads that list.
			/// </summary>
			private SyriFen.YA3.Calllog.CallType displayedCallListType = SyriFen.YA3.Calllog.CallType.Unspecified;

			// call type and call list mapping
			private readonly System.Collections.Hashtable lists = new System.Collections.Hashtable();

			/// <summary>
			/// Cached copy of the setting, so a settings change that leaves this value unchanged
			/// does not reload the missed list.
			/// </summary>
			private bool displayMainExtensionsMissedCalls;
			
			// maximun amount of entries per list.
			private readonly int maxEntries = 20;
			
			/// <summary>
			/// Default constructor
			/// </summary>
			public HistoryListViewController()
			{
				// register call types to call lists

				this.lists[SyriFen.YA3.Calllog.CallType.Missed]  = new HistoryList();
				this.lists[SyriFen.YA3.Calllog.CallType.Incoming] = new HistoryList();
				this.lists[SyriFen.YA3.Calllog.CallType.Outgoing] = new HistoryList();

				// The service is looked up by its full type name and cast to the service type.
				this.appSettings = (AppSettingsService) SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

				this.displayMainExtensionsMissedCalls   = this.appSettings.DisplayOnlyMainExtensionsMissedCalls;

				// subscribe to call log service events

				this.callLogService = (SyriFen.YA3.Calllog.CallLogService) SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.YA3.Calllog.CallLogService).FullName);

				if (this.callLogService != null)
				{
					this.syncForm = new HistoryListViewControllerForm(this);
					// The handlers are attached to the form's methods rather than the
					// controller's, so UnsuscribeForm must detach those same form methods.
					SuscribeForm();
				}
				else
				{
					throw new Exception("Could not find Call Log Service.");
				}
			}

			/// <summary>
			/// Rebuilds only the missed list, even when another list is displayed, and then
			/// refreshes the view.
			/// </summary>
			private void OnAppSettingsChanged(object sender, AppSettingsChangedEventArgs args)
			{
				lock (this)
				{
					if (this.disposed)
						return;

					if (appSettings.DisplayOnlyMainExtensionsMissedCalls != this.displayMainExtensionsMissedCalls)
					{
						this.displayMainExtensionsMissedCalls = appSettings.DisplayOnlyMainExtensionsMissedCalls;

						// since the lists already contain all the calls,
						// we only need to redo the missed calls filter
						this.InitializeCalls(SyriFen.YA3.Calllog.CallType.Missed);
						this.UpdateView();
					}
				}
			}


			/// <summary>
			/// Cloning is required because InitializeCalls passes the same entry object to every
			/// MoveNext call; without the clone, every row would hold that one object.
			/// </summary>
			private static SyriFen.YA3.Calllog.ICallLogEntry2 GetClone(SyriFen.YA3.Calllog.ICallLogEntry2 iEntry)
			{
				// clone the main call log entry
				return (SyriFen.YA3.Calllog.ICallLogEntry2) ((ICloneable) iEntry).Clone();
			}

			private static HistoryListRowData GetNewHistoryListRowData(SyriFen.YA3.Calllog.ICallLogEntry2 iEntry)
			{
				return new HistoryListRowData(GetClone(iEntry));
			}

			/// <summary>
			/// Empties the list for the type and refills it. For example, if the third call matches
			/// the first row through GetEntryFor, that row's Count rises by one and the list keeps
			/// two rows, so duplicates do not count toward maxEntries.
			/// </summary>
			private void InitializeCalls(SyriFen.YA3.Calllog.CallType type)
			{
				HistoryList currentList = GetList(type);
				currentList.Clear();
				
				// get all calls of type.
				SyriFen.YA3.Calllog.ICallLogFilter filter = new SyriFen.YA3.Calllog.CallLogFilter();
				filter.Type = type;
				filter.SortOrder = new SyriFen.YA3.Calllog.SortOrder[]  {SyriFen.YA3.Calllog.SortOrder.calldatetime};
				filter.Ascending = false;
			
				// if this is the missed calls from main extension, add the filter
				if (type == SyriFen.YA3.Calllog.CallType.Missed && this.appSettings.DisplayOnlyMainExtensionsMissedCalls)
				{
					// An empty extension leaves that side unrestricted, so with both empty the
					// missed calls are filtered by type only.
					if (this.appSettings.DPExtension != String.Empty)
					{
						filter.DPExtension = this.appSettings.DPExtension;
					}
					if (this.appSettings.SPExtension != String.Empty)
					{
						filter.SPExtension = this.appSettings.SPExtension;
					}
				}

				SyriFen.YA3.Calllog.ICallLogView callLogView = this.callLogService.Get(filter);
				SyriFen.YA3.Calllog.ICallLogCursor cursor = callLogView.GetCursor();

				try
				{
					SyriFen.YA3.Calllog.ICallLogEntry2 iEntry = new SyriFen.YA3.Calllog.CallLogEntry2();
					cursor.MoveFirst();
					while (currentList.Count < this.maxEntries && cursor.MoveNext(iEntry))
					{
						HistoryListRowData newEntry = GetNewHistoryListRowData(iEntry);
						HistoryListRowData existingEntry = currentList.GetEntryFor(newEntry);
						if (existingEntry == null)
						{
							currentList.Add(newEntry);
						}
						else
						{
							((HistoryData) existingEntry.Data).Count+=1;
						}
					}
				}
				finally
				{
					// The finally block disposes the cursor and view even when building a row
					// throws.
					if (cursor != null)
					{
						cursor.Dispose();
					}
					callLogView.Dispose();
				}
			}

			#region Supporting Members

			#region List Management
			private HistoryList GetList(SyriFen.YA3.Calllog.CallType callType)
			{
				return (HistoryList) this.lists[callType];
			}

			// changes the current visible tab.
			private void SetDisplayList(SyriFen.YA3.Calllog.CallType displayType)
			{
				// Setting the type that is already shown does nothing, so no reload happens.
				if (displayType != this.displayedCallListType)
				{
					this.displayedCallListType = displayType;

					// View updates stay disabled while the scroll position, selection and focus
					// are reset and the list reloads; they are enabled again before the refresh.
					base.DisableViewUpdates();
					TopRow = 0;
					ClearSelected();
					ClearFocused();

					InitializeCalls(this.displayedCallListType);
					base.EnableViewUpdates();
					Update();
				}
			}

			private void Update()
			{
				base.UpdateView();
			}

			private int GetCallCount(SyriFen.YA3.Calllog.CallType callType)
			{
				HistoryList list = GetList(callType);
				// A type with no entry in the table, such as Unspecified, counts as zero rows.
				return (list == null ) ? 0 : list.Count;
			}
			#endregion

			#region Event Handling


			#region Call Log Service
			private void SuscribeForm()
			{
				callLogService.Changed+= new SyriFen.YA3.Calllog.ChangeHandler(this.syncForm.CallLogChangedHandler);
				this.appSettings.Changed+= new AppSettingsService.AppSettingsChangedEventHandler(this.syncForm.OnAppSettingsChanged);
			}
			private void UnsuscribeForm()
			{
				appSettings.Changed-= new AppSettingsService.AppSettingsChangedEventHandler(this.syncForm.OnAppSettingsChanged);
				callLogService.Changed-= new SyriFen.YA3.Calllog.ChangeHandler(this.syncForm.CallLogChangedHandler);
			}


			
			/// <summary>
			/// First reloads the displayed list. When the change is a single added incoming call,
			/// it switches to the incoming list, selects that call's row and switches back. When
			/// the incoming list is already displayed, both switches do nothing and the row is
			/// selected in place.
			/// </summary>
			private void CallLogChangedHandler(SyriFen.YA3.Calllog.ChangeEventArgs args)
			{
				lock (this)
				{
					if (this.disposed)
						return;

					try
					{
						// we must touch all the table and refree the corresponding rows.
						this.InitializeCalls(this.displayedCallListType);
						this.UpdateView();

						SyriFen.YA3.Calllog.ICallLogEntry2 call = null;
						// Only the first id is looked up.
						if (args.ids.Length > 0)
						{
							call = this.callLogService.GetCall(args.ids[0]);
						}

						if (call != null && call.Type == SyriFen.YA3.Calllog.CallType.Incoming && args.ids.Length == 1 && args.status == SyriFen.YA3.Calllog.Status.Add )	
						{
							// put in focus
							IRowData row = null;
							SyriFen.YA3.Calllog.CallType save = this.displayedCallListType;
							this.SetDisplayList(call.Type);

							this.GetRowFromId(args.ids[0], ref row);
							if (row != null)
								this.Select(row);

							this.SetDisplayList(save);
						}
					}
					catch (Exception exc)
					{
					  	SyriFen.Application.Log.LogError("HistoryListViewController", "Problem updating after call log service changed.", exc);
						// The error is logged and then rethrown to whatever raised the Changed
						// event.
						throw;
					}
				}
			}
			#endregion

			#endregion

			#endregion

			#region ListViewController Overrides
						/// <summary>
			/// Returns the number of rows in the cache
			/// </summary>
			public override int RowCount
			{
				get
				{
					return this.GetCallCount(this.displayedCallListType);
				}
			}
			
			/// <summary>
			/// Gets a row by index from the cache.
			/// </summary>
			public override bool GetRowAt(int index, ref IRowData row)
			{
				HistoryList actList = GetList(this.displayedCallListType);
				row = (IRowData) actList[index];
				// The row set here is passed on to the base call, which syncs its selection and
				// focus flags.
				return base.GetRowAt(index, ref row);
			}

			/// <summary>
			/// Gets a row by id from the cache.
			/// </summary>
			public override bool GetRowFromId(string id, ref IRowData row)
			{
				HistoryList actList = GetList(this.displayedCallListType);
				row = actList.GetDataById(id);
				return base.GetRowFromId(id, ref row);
			}

			/// <summary>
			/// Gets a section of rows from the cache.
			/// </summary>
			public override bool GetRowsAt(int index, int count, ref IRowData[] rows)
			{
				// The array is sized to count, and the caller's index and count must lie within
				// the displayed list for CopyTo.
				rows = new IRowData[count];
				HistoryList actList = GetList(this.displayedCallListType);
				actList.CopyTo(index, rows, 0, count);
				return base.GetRowsAt(index, count, ref rows);
			}

			/// <summary>
			/// Gets the index in the cache of a certain row.
			/// </summary>
			public override int IndexOf(IRowData row)
			{
				HistoryList actList = GetList(this.displayedCallListType);
				return actList.IndexOf(row);
			}
			#endregion
			
			#region IDisposable Members

			private bool disposed = false;
			/// <summary>
			/// Setting the flag first makes any later handler call return early. The events are
			/// detached only once, and base.Dispose runs on every call.
			/// </summary>
			public override void Dispose()
			{
				if (!this.disposed)
				{
					this.disposed = true;
					if (this.callLogService != null)
					{
						this.UnsuscribeForm();
					}
					this.callLogService = null;
				}
				base.Dispose ();
			}

			#endregion

			#region HistoryListViewControllerForm
			/// <summary>
			/// Serves only as the delegate target for the events. Its public methods accept the
			/// sender argument and pass the call on to the controller's private handlers unchanged.
			/// </summary>
			internal class HistoryListViewControllerForm: Form
			{
				private readonly HistoryListViewController controller;
				public HistoryListViewControllerForm(HistoryListViewController controller)
				{
					this.controller = controller;
				}
				public void CallLogChangedHandler(object sender, SyriFen.YA3.Calllog.ChangeEventArgs args)
				{
					controller.CallLogChangedHandler(args);
				}

				public void OnAppSettingsChanged(object sender, AppSettingsChangedEventArgs args)
				{
					this.controller.OnAppSettingsChanged(sender, args);
				}
			}
			#endregion
		}
#endregion
}
