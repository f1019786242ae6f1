/*
 * Feeds a list view with rows built from the meetings that QCSettingsService returns, cached as an
 * array of QCListRowData. The constructor looks up the service, subscribes to its settings changes
 * and fills the cache. A change notification is marshalled onto the main UI thread, where the
 * cache is rebuilt and the view updated, with the last row selected when a meeting was added.
 * DataChanged is then raised asynchronously. Row lookups read the cache and then pass their result
 * through the matching base ListViewController method.
 */
using System;

using SyriFen.Framework;
using SyriFen.Controls;
using SyriFen.Library;
using SyriFen.Controls.ListViewControl;

namespace SyriFen.YA3.QuickConference
{
	public class QCListViewController : ListViewController
	{
		#region Events
		public event QCSettingsChangedHandler DataChanged;
		#endregion
		
		#region Data Members
		private readonly QCSettingsService qcSrv;
		private QCListRowData[] qcRowDataArray;
		#endregion
								
		#region overrides

		public QCListViewController() 
			: base()
		{
			qcSrv = App.ServiceRegistry.Lookup(typeof(QCSettingsService).FullName) as QCSettingsService;
			qcSrv.QCSettingsChanged += new QCSettingsChangedHandler(OnQCSettingsChanged);

			FillCache();
		}
		private void FillCache()
		{
			lock(this)
			{
				// A null result becomes an empty array, so RowCount is 0 and every lookup finds
				// nothing.
				QCMeeting[] qcMeetings = qcSrv.GetQCMeetings();
				
				if (qcMeetings == null)
				{
					this.qcRowDataArray = new QCListRowData[0];
					return;
				}

				// Fresh row objects are built on every fill, so flags held by earlier
				// QCListRowData instances are not copied over.
				this.qcRowDataArray = new QCListRowData[qcMeetings.Length];
				for (int i = 0; i < qcMeetings.Length; i++) 
				{
					this.qcRowDataArray[i] = new QCListRowData(qcMeetings[i]);
				}
			}
		}
		
		private void FireDataChangedEvent()
		{
			if(DataChanged != null)
				Events.FireAsync(DataChanged, new object[] {new QCSettingsChangedArgs(QCSettingsChangedType.Unknown)});
		}
		
		#endregion
		#region Event handlers
		private void OnQCSettingsChanged(QCSettingsChangedArgs args)
        {
			// Invoke blocks the notifying thread until the UI-thread update has finished.
			App.MainUIThread.SynchronizingObject.Invoke(new QCSettingsChangedHandler(OnQCSettingsChangedImpl), new object[] {args});
		}

		private void OnQCSettingsChangedImpl(QCSettingsChangedArgs args)
        {
			lock(this)
			{
				// The cache is refilled before UpdateView, so the row it selects after an add
				// comes from the new data.
				FillCache();				
				
				UpdateView(args.Type);
				FireDataChangedEvent();
			}
		}
		#endregion

		#region ListViewController overrides
		private void UpdateView(QCSettingsChangedType type)
		{
			if (type == QCSettingsChangedType.Added)
			{
				IRowData newRow = null;
				// This takes the added meeting to be last: with 3 meetings it selects index 2.
				if (this.GetRowAt(this.RowCount-1, ref newRow))
					this.Select(newRow);
			}

			base.UpdateView();
		}

		public override int RowCount
		{
			get
			{
				lock(this)
				{
					return (qcRowDataArray == null) ? 0 : qcRowDataArray.Length;
				}
			}
		}

		public override int IndexOf( IRowData row )
		{
			lock(this)
			{
		
				if (row == null || !(row.Data is QCMeeting))
					return -1;

				// A "-1" key marks a meeting whose ID was never assigned, so it never matches. Any
				// other key is found by comparing key strings in order.
				if (row.PrimaryKey == null || row.PrimaryKey == "-1")
					return -1;

				for(int i=0;i<qcRowDataArray.Length;++i)
					if (row.PrimaryKey == qcRowDataArray[i].PrimaryKey)
						return i;

				return -1;
			}
		}
		
		public override bool GetRowAt(int index, ref IRowData row)
		{
			lock(this)
			{
				// An out-of-range index leaves row unchanged. In both cases the base method's
				// return value is what the caller gets.
				if (index < 0 || index >= qcRowDataArray.Length)
				{
					return base.GetRowAt(index, ref row);
				}
			
				row = qcRowDataArray[index];
			
				return base.GetRowAt(index, ref row);
			}
		}

		public override bool GetRowsAt(int index, int count, ref IRowData[] rows)
		{
			lock(this)
			{
				if (index < 0 || index >= qcRowDataArray.Length)
				{
					return base.GetRowsAt(index, count, ref rows);
				}
			
				// With 4 cached rows, index 2 and count 3 give max 5, which exceeds 4, so rows
				// stays as passed and only the base method answers.
				int max = index + count;
				if (max > qcRowDataArray.Length)
				{
					return base.GetRowsAt(index, count, ref rows);
				}
			
				rows = new IRowData[count];

				for(int i=0;i<rows.Length;++i)
					rows[i] = qcRowDataArray[index+i];
			
				return base.GetRowsAt(index, count, ref rows);
			}
		}

		public override bool GetRowFromId(string id, ref IRowData row)
		{
			if (id == null || id.Length == 0 || id == "-1" || qcRowDataArray == null || qcRowDataArray.Length == 0)
				return base.GetRowFromId(id, ref row);

			// The first row whose key equals id is returned; if none matches, row keeps its
			// incoming value.
			for(int i=0;i<qcRowDataArray.Length;++i)
			{
				if (id == qcRowDataArray[i].PrimaryKey)
				{
					row = qcRowDataArray[i];					
					break;
				}
			}
			return base.GetRowFromId (id, ref row);
		}

		#endregion

		#region IDisposable members
		public override void Dispose()
		{
			// Unsubscribing stops the service from invoking this controller after disposal.
			if (qcSrv != null)
				qcSrv.QCSettingsChanged-= new QCSettingsChangedHandler(OnQCSettingsChanged);

			base.Dispose();
		}
		#endregion
	}
}
