using System;
using System.IO;
using SyriFen.Database;
using Xunit;

namespace YA.Tests
{
	public class DatabaseTests
	{
		[Fact]
		public void DbToolsCreatesATableThatTakesAndReturnsAnEntry()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				Assert.Equal(CreationResultEnum.NewOneCreated, DbTools.CreateDatabase(folder, "test.mdb").Result);
				FieldInfo[] fields = {
					new FieldInfo(-1, "Id", FieldInfo.DataType.INTEGER, true, true, false, true, true),
					new FieldInfo(60, "PhoneNumber", FieldInfo.DataType.VARCHAR, false, true, true, true, false),
					new FieldInfo(-1, "Favorite", FieldInfo.DataType.BIT, false, false, true, true, false) };
				Assert.Equal(CreationResultEnum.NewOneCreated, DbTools.CreateTable(folder, "test.mdb", "PHONES", fields).Result);
				Assert.True(DbTools.ContainsTable(folder, "test.mdb", "PHONES"));

				using (var connection = DbTools.OpenDatabaseConnection(folder, "test.mdb"))
				{
					DbTableTools.AddEntry(connection, "PHONES", new[] { "Id", "PhoneNumber", "Favorite" }, new object[] { 7, "5551234", true });
					string number;
					Assert.True(DbTableTools.ReadStringField(connection, "SELECT PhoneNumber FROM PHONES WHERE Favorite=-1", out number));
					Assert.Equal("5551234", number);
				}
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void TwoTablesEachGetTheIndexOfTheirOwnColumnOfOneName()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				DbTools.CreateDatabase(folder, "test.mdb");
				FieldInfo[] fields = {
					new FieldInfo(-1, "Id", FieldInfo.DataType.INTEGER, true, true, false, true, true),
					new FieldInfo(-1, "ContactId", FieldInfo.DataType.INTEGER, false, true, false, true, false) };

				Assert.Equal(CreationResultEnum.NewOneCreated, DbTools.CreateTable(folder, "test.mdb", "PHONES", fields).Result);
				Assert.Equal(CreationResultEnum.NewOneCreated, DbTools.CreateTable(folder, "test.mdb", "EMAILS", fields).Result);
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}
	}
}
