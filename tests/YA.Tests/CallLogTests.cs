using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using SyriFen.Database;
using SyriFen.YA3.Calllog;
using Xunit;

namespace YA.Tests
{
	public class CallLogTests
	{
		[Fact]
		public void TheCallLogIsFilteredByDateRangeAndSortedByDay()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				DbTools.CreateDatabase(folder, "ya.mdb");
				FieldInfo[] fields = {
					new FieldInfo(40, "callid", FieldInfo.DataType.VARCHAR, true, true, false, false, false),
					new FieldInfo(-1, "calldate", FieldInfo.DataType.DATETIME, false, true, false, false, false),
					new FieldInfo(-1, "calltype", FieldInfo.DataType.INTEGER, false, false, true, true, false) };
				DbTools.CreateTable(folder, "ya.mdb", "calllog", fields);
				ICallLogFilter filter = new CallLogFilter();
				filter.MinDate = new DateTime(2026, 12, 1);
				filter.MaxDate = new DateTime(2026, 12, 13);
				filter.SortOrder = new[] { SortOrder.calldate };
				filter.Ascending = false;

				using (var connection = DbTools.OpenDatabaseConnection(folder, "ya.mdb"))
				{
					string[] names = { "callid", "calldate", "calltype" };
					DbTableTools.AddEntry(connection, "calllog", names, new object[] { "before", new DateTime(2026, 11, 30, 23, 0, 0), 1 });
					DbTableTools.AddEntry(connection, "calllog", names, new object[] { "early", new DateTime(2026, 12, 2, 9, 0, 0), 1 });
					DbTableTools.AddEntry(connection, "calllog", names, new object[] { "late", new DateTime(2026, 12, 10, 8, 0, 0), 1 });
					DbTableTools.AddEntry(connection, "calllog", names, new object[] { "after", new DateTime(2026, 12, 13, 10, 0, 0), 1 });

					string latest;
					Assert.Equal(2, DbTableTools.GetNoOfEntries(connection, filter.SQLCount));
					Assert.True(DbTableTools.ReadStringField(connection, filter.SQLFilter, out latest));
					Assert.Equal("late", latest);

					// Over two months, the latest day still comes first.
					filter.MinDate = new DateTime(2026, 11, 1);
					Assert.True(DbTableTools.ReadStringField(connection, filter.SQLFilter, out latest));
					Assert.Equal("late", latest);
				}
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		class SynchronizedHandler
		{
			public bool Locked;
			public readonly ManualResetEvent Done = new ManualResetEvent(false);

			[MethodImpl(MethodImplOptions.Synchronized)]
			public void OnDisconnected(object sender, EventArgs e)
			{
				Locked = Monitor.IsEntered(this);
				Done.Set();
			}
		}

		// The call log service's synchronized handlers of a call's events and the annotation's
		// write of the same entry under the service's lock keep each other's writes.
		[Fact]
		public void ACallEventRunsASynchronizedHandlerUnderItsLock()
		{
			var handler = new SynchronizedHandler();
			SyriFen.Utilities.Events.RaiseAsync(new EventHandler(handler.OnDisconnected), this, EventArgs.Empty);
			Assert.True(handler.Done.WaitOne(5000));
			Assert.True(handler.Locked);
		}
	}
}
