/*
 * Keeps a sliding window of call log entries from the registered CallLogService for a list view,
 * so that scrolling reads most rows from memory. FillCache loads a block around topIndex, and the
 * row getters read from that block or query the service with the current filter when the request
 * falls outside it. The TopRow setter refills the block once the visible rows near its edges.
 * Update rebuilds the block, stores the first and last entries for quick IndexOf answers,
 * refreshes the view and raises DataChanged. It runs when the filter changes and when the service
 * reports a change.
 */
using System;
using SyriFen.Controls.ListViewControl;
using SyriFen.YA3.Calllog;
using static SyriFen.Framework.App;
using System.Collections.Generic;

namespace SyriFen.YA3.CallLogWindow {

	public class CallLogListViewController : ListViewController {

		private int rowCount = 0;
		/// <summary>
		/// Cached rows in view order; dataCache[0] holds the row at absolute index topIndexInCache.
		/// </summary>
		private readonly List<IRowData> dataCache = new List<IRowData>();
		/// <summary>
		/// Maps an entry Id to its position in dataCache, not to its absolute row index.
		/// </summary>
		private readonly Dictionary<string, int > dataIndexMap = new Dictionary<string, int>();
		/// <summary>
		/// First row the view asked to show, as opposed to topIndexInCache, where the cached block
		/// starts.
		/// </summary>
		private int topIndex = 0;

		private int topIndexInCache = 0;
		private ICallLogFilter filter = new CallLogFilter();

		private CallLogService calllogservice;

		/// <summary>
		/// First and last entries under the current filter, kept so IndexOf can answer for either
		/// end without a lookup.
		/// </summary>
		private ICallLogEntry2 homeRowEntry;
		private ICallLogEntry2 endRowEntry;
		private EventHandler _dataChanged;
		private bool _disposed;
		
		public ICallLogFilter Filter {
			get { return filter; }
			// Assigning any filter, even the same one, refetches everything through Update.
			set { 
				filter = value; 
				Update();
			} 
		}

		public CallLogListViewController() : base() {

			calllogservice = (CallLogService) ServiceRegistry.Lookup( typeof(CallLogService).FullName );
			if( calllogservice == null ) {
				// Construction fails outright when the registry has no CallLogService under its
				// full type name.
				throw new Exception("Could not find Call Log Service.");
			}

			calllogservice.Changed       += new ChangeHandler( CallLogServiceChangedHandler );
			
			CacheEndRowEntry();
			CacheHomeRowEntry();

			Update();
		}
		

		public event EventHandler DataChanged {
			add {
				_dataChanged = (EventHandler) System.Delegate.Combine( _dataChanged, value );
			}
			remove {
				_dataChanged = (EventHandler) System.Delegate.Remove( _dataChanged, value );
			}
		}

		
		public void Update() {
			// After Dispose the service reference is null, so Update must stop here.
			if( _disposed ) return;

			FillCache();
			CacheEndRowEntry();
			CacheHomeRowEntry();
			UpdateView();
			OnDataChanged();
		}
		private void OnDataChanged() {
			if( _dataChanged != null ) {
				_dataChanged( this, EventArgs.Empty );
			}
		}

		private void FillCache() {
			if( _disposed ) return;
			dataCache.Clear();
			dataIndexMap.Clear();

			using( ICallLogView span =  calllogservice.Get( filter ) ) {

				// An empty result leaves rowCount at 0 and the cache empty.
				rowCount = Convert.ToInt32( span.GetLength() );
				if( rowCount == 0 ) return;
				// Caches one screen above topIndex and two screens from there on, or 20 rows a
				// screen without a view. With topIndex 50, 10 rows visible and 1000 rows,
				// topIndexInCache is 40, offset 10, and min(961, 30) gives 30 rows: rows 40 to 69.
				int rowCountToCache = 20;
				if( View != null ) {
					rowCountToCache = View.RowsVisible;
				}
				topIndexInCache = Math.Max( 0, topIndex - rowCountToCache );
				int offset = topIndex - topIndexInCache;
				rowCountToCache = Math.Min( rowCount - topIndex  +1 + offset , offset + rowCountToCache*2 );
				ICallLogEntry2[] entries = span.GetWindow( topIndexInCache, rowCountToCache );
				for( int i=0; i<entries.Length; ++i ) {
					dataCache.Add( new CallLogRowData( entries[i] ) );
					// Dictionary.Add throws if two entries in the window share an Id.
					dataIndexMap.Add( entries[i].Id, i );
				}
			}
		}

		private bool NeedToReCache() {
			// Refills when topIndex reaches the block's start or its last screen. With rows 40 to
			// 69 cached, topIndex 60 with 10 visible gives 70 >= 70.
			if( View == null ) return false;
			if( topIndex <= topIndexInCache ) return true;
			if( topIndex + View.RowsVisible >= topIndexInCache + dataCache.Count ) return true;
			return false;
		}
		private void CacheHomeRowEntry() {
			if( rowCount == 0 ) return;
			ICallLogEntry2[] entry = GetWindow( 0, 1, filter );
			if( entry.Length == 1 ) {
				homeRowEntry = entry[0];
			}
		}
		private void CacheEndRowEntry() {
			if( rowCount == 0 ) return;
			ICallLogEntry2[] entry = GetWindow( rowCount-1,1,  filter );
			if( entry.Length == 1 ) {
				endRowEntry = entry[0];
				}
		}

		private ICallLogEntry2[] GetWindow( int index, int count, ICallLogFilter theFilter ) {
			using( ICallLogView span =  calllogservice.Get( theFilter ) ) {
				return span.GetWindow( index, count );
			}
		}

		/// <summary>
		/// When the current filter targets another Id, the requested entry can't be shown, so row
		/// is left as passed in.
		/// </summary>
		private void GetRowFromSourceById( string id, ref IRowData row ) {
			if( filter != null && filter.Id != null && filter.Id.Length > 0 && filter.Id != id ) {
				return;
			}
			// Copies every criterion so the Id lookup only finds the entry if it passes the
			// current filter.
			ICallLogFilter singleEntryFilter = new CallLogFilter();
			if( filter != null ) {
				singleEntryFilter.Ascending = filter.Ascending;
				singleEntryFilter.CallerName = filter.CallerName;
				singleEntryFilter.CallerNumber = filter.CallerNumber;
				singleEntryFilter.MaxDate = filter.MaxDate;
				singleEntryFilter.MinDate = filter.MinDate;
				singleEntryFilter.SortOrder = filter.SortOrder;
				singleEntryFilter.DPExtension = filter.DPExtension;
				singleEntryFilter.SPExtension = filter.SPExtension;
				singleEntryFilter.Type = filter.Type;
			}
			singleEntryFilter.Id = id;
			ICallLogEntry2[] entry = GetWindow( 0, 1, singleEntryFilter );
			// As in the other source lookups, a miss leaves the caller's row unchanged.
			if( entry.Length == 0 ) return;
			row = new CallLogRowData( entry[0] );
		}

		private void GetRowFromSourceByIndex( int index, ref IRowData row ) {
			ICallLogEntry2[] entry = GetWindow( index, 1, filter );
			if( entry.Length == 0 ) return;
			row = new CallLogRowData( entry[0] );
		}

		private void GetRowsFromSourceByIndex( int index, int count, ref IRowData[] rows ) {
			ICallLogEntry2[] entry = GetWindow( index, count, filter );
			if( entry.Length == 0 ) return;
			rows = new IRowData[entry.Length];
			for( int i=0; i<entry.Length; ++i ) {
				rows[i] = new CallLogRowData( entry[i] );
			}
		}



		/// <summary>
		/// Index here is relative to the cache. List.CopyTo throws if index plus count runs past
		/// the cached rows.
		/// </summary>
		private void GetRowsFromCacheByIndex( int index, int count, ref IRowData[] rows ) {
			rows = new IRowData[count];
			dataCache.CopyTo( index, rows, 0, count );
		}
		private bool GetRowFromCacheByIndex( int index, ref IRowData row ) {
			if( index < topIndexInCache || index >= dataCache.Count + topIndexInCache ) {
				return false;
			}
			row = null;
			// Converts an absolute index to a cache position, so index 45 with the cache at 40
			// reads dataCache[5].
			int newindex = index - topIndexInCache;
			if( newindex >= 0 && newindex < dataCache.Count ) {
				row = dataCache[newindex];
			}
			return row != null;
		}

		private bool GetRowFromCacheById( string id, ref IRowData row ) {
			if( !dataIndexMap.ContainsKey( id ) ) {
				return false;
			}
			row = dataCache[dataIndexMap[id]];
			return true;
		}

		private int GetRowIndexFromSource( IRowData row ) {
			if( row == null ) return -1;
			using( ICallLogView span =  calllogservice.Get( filter ) ) {
				// Reads the whole filtered view and scans it, so this is the slow path;
				// Array.IndexOf gives -1 on no match.
				ICallLogEntry2[] entry = span.GetWindow( 0, Convert.ToInt32( span.GetLength() ) );
				return Array.IndexOf( entry, row.Data, 0, entry.Length );
			}
		}


		#region Event Handling
		private void CallLogServiceChangedHandler( object sender, ChangeEventArgs args ) {
			// Update is not called directly; it is wrapped in a MethodInvoker and passed to
			// MainUIThread.Execute.
			MainUIThread.Execute( new System.Windows.Forms.MethodInvoker( Update ) );
		}

		#endregion
		
		public override int RowCount {
			get {
				return rowCount;
			}
		}

		public override bool GetRowsAt( int index, int count, ref IRowData[] rows ) {

			// A range that starts before the block or reaches its end is read from the service.
			// Otherwise it is copied from the cache at a block-relative offset.
			if( index < topIndexInCache || index+count >= dataCache.Count + topIndexInCache ) {
				GetRowsFromSourceByIndex( index, count, ref rows );
			} else {
				GetRowsFromCacheByIndex( index - topIndexInCache, count, ref rows );
			}
			return base.GetRowsAt( index, count, ref rows );
		}

		public override bool GetRowAt( int index, ref IRowData row ) {
			if( GetRowFromCacheByIndex( index, ref row ) ) {
				return base.GetRowAt( index, ref row );
			}
			GetRowFromSourceByIndex( index, ref row );
			return base.GetRowAt( index, ref row );
		}

		public override bool GetRowFromId( string id, ref IRowData row ) {
			// An empty Id skips both lookups and goes straight to the base class.
			if( id.Length == 0 ) {
				return base.GetRowFromId( id, ref row );
			}
			if( GetRowFromCacheById( id, ref row ) ) {
				return base.GetRowFromId( id, ref row );
			}
			GetRowFromSourceById( id, ref row );
			return base.GetRowFromId( id, ref row );
		}
		
		public override int IndexOf( IRowData row ) {
			
			// Checks the stored end entries, then the cache, and only then scans the whole view.
			if( homeRowEntry != null && homeRowEntry.Id == row.PrimaryKey  ) {
				return 0;
			}
			if( endRowEntry != null && endRowEntry.Id == row.PrimaryKey  ) {
				return rowCount - 1;
			}
			if( dataCache.Contains( row ) ) {
				return dataCache.IndexOf( row ) + topIndexInCache;
			}
			return GetRowIndexFromSource( row );

		}
		public override int TopRow {
			get {
				return base.TopRow;
			}
			set {
				// Only a real change of top row can trigger a refill, but the base always gets the
				// value.
				if( topIndex != value ) {
					topIndex = value;
					if( NeedToReCache() ) {
						FillCache();
					}
				}
				base.TopRow = value;
			}
		}

		public override void Dispose() {
			if( !_disposed ) {
				// Unhooking with a new delegate works because delegate removal matches on target
				// and method.
				_disposed = true;
				if( calllogservice != null ) {
					calllogservice.Changed       -= new ChangeHandler( CallLogServiceChangedHandler );
				}
				calllogservice = null;
			}

			base.Dispose();
		}
	}
}
