using System;
using System.IO;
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
				}
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}
	}
}
