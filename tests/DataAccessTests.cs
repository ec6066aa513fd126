/*
 * Integration tests drive the DataAccess helpers and FileIndex against a live Store database and a
 * scratch folder. DataAccessTests recreates and empties a TEST_NOTE table before each test. It
 * then checks the by-database, by-connection and by-transaction overloads, the timeout overload,
 * typed data sets and the counter sequence. FileIndexTests builds FILE_INDEX rows in memory and
 * saves them through FileIndex. It then checks the database rows and the files written to disk,
 * including the all-or-nothing rejection of a set that holds a bad row.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using CALBETEC.Mercury.Common;
using CALBETEC.Mercury.Common.Data;
using Xunit;

namespace CALBETEC.Mercury.Common.Tests
{
	/// <summary>Runs through the SQL Server stand-in on PostgreSQL (bash stubs/services.sh start).</summary>
	public class DataAccessTests
	{
		/// <summary>
		/// Creates each parameter through the Store database, so tests bind values with the same
		/// provider as their commands.
		/// </summary>
		private static IDbDataParameter Parameter(string name, object value)
		{
			return DataAccess.CreateParameter(Database.Store, name, value);
		}

		/// <summary>
		/// Counts TEST_NOTE rows through a separate by-database call; the scalar is converted to
		/// int so the assertions can compare it with integer literals.
		/// </summary>
		private static object NoteCount()
		{
			return Convert.ToInt32(DataAccess.ExecuteScalar(Database.Store, CommandType.Text, "SELECT COUNT(*) FROM TEST_NOTE"));
		}

		/// <summary>
		/// xUnit builds a new instance for each test, so this runs before every test. The table is
		/// created on first use and emptied each time, which keeps counts exact, such as 2 in the
		/// first test and 0 after a rollback.
		/// </summary>
		public DataAccessTests()
		{
			DataAccess.ExecuteNonQuery(Database.Store, CommandType.Text, "CREATE TABLE IF NOT EXISTS TEST_NOTE (ID integer, NOTE varchar(50))");
			DataAccess.ExecuteNonQuery(Database.Store, CommandType.Text, "DELETE FROM TEST_NOTE");
		}

		[Fact]
		public void ExecutesByDatabaseAndByConnection()
		{
			// The by-database overload returns the affected row count, 1 for a single-row insert,
			// with @id and @note bound from the parameters.
			Assert.Equal(1, DataAccess.ExecuteNonQuery(Database.Store, CommandType.Text, "INSERT INTO TEST_NOTE VALUES (@id, @note)",
				Parameter("@id", 1), Parameter("@note", "roses")));
			// The connection is never opened here; the by-connection overloads open it as needed
			// and leave it closed again, as the State check asserts.
			using (IDbConnection connection = DataAccess.CreateConnection(Database.Store))
			{
				Assert.Equal(1, DataAccess.ExecuteNonQuery(connection, CommandType.Text, "INSERT INTO TEST_NOTE VALUES (2, 'tulips')"));
				Assert.Equal(ConnectionState.Closed, connection.State);
				// ORDER BY ID fixes the row order, so the NOTE list compares as roses then tulips.
				DataSet ds = DataAccess.ExecuteDataset(connection, CommandType.Text, "SELECT ID, NOTE FROM TEST_NOTE ORDER BY ID");
				Assert.Equal(new[] { "roses", "tulips" }, ds.Tables[0].Rows.Cast<DataRow>().Select(r => (string)r["NOTE"]));
				// The scalar comes back as the stored string, not as a converted number.
				Assert.Equal("tulips", DataAccess.ExecuteScalar(connection, CommandType.Text, "SELECT NOTE FROM TEST_NOTE WHERE ID = @id", Parameter("@id", 2)));
			}
			DataSet byDatabase = DataAccess.ExecuteDataset(Database.Store, CommandType.Text, "SELECT NOTE FROM TEST_NOTE WHERE ID = @id", Parameter("@id", 1));
			Assert.Equal("roses", byDatabase.Tables[0].Rows[0]["NOTE"]);
			// Two rows exist: one from the by-database insert and one from the by-connection
			// insert.
			Assert.Equal(2, NoteCount());
			// A failing statement surfaces as SqlException rather than a wrapped error.
			Assert.Throws<SqlException>(() => DataAccess.ExecuteNonQuery(Database.Store, CommandType.Text, "INSERT INTO NO_SUCH_TABLE VALUES (1)"));

			// CreateCommand returns a command whose connection the caller opens and closes itself,
			// as the next lines do.
			using (IDbCommand command = DataAccess.CreateCommand(Database.Store))
			{
				command.CommandText = "SELECT COUNT(*) FROM TEST_NOTE";
				command.Connection.Open();
				Assert.Equal(2, Convert.ToInt32(command.ExecuteScalar()));
				command.Connection.Close();
			}
		}

		[Fact]
		public void TimeoutOverloadTimesOnlyItsOwnCall()
		{
			// Reads the default timeout that a new command gets. It then runs a two-second query
			// on another thread through the timeout overload, with that default plus 7.
			int shared = DataAccess.CreateCommand(Database.Store).CommandTimeout;
			System.Threading.Thread slow = new System.Threading.Thread(() =>
				DataAccess.ExecuteNonQuery(Database.Store, CommandType.Text, "SELECT pg_sleep(2)", shared + 7));
			slow.Start();
			// Half a second in, the slow call is still running. A command created now must still
			// get the shared default, which shows the overload's timeout stays on its own command.
			System.Threading.Thread.Sleep(500);
			Assert.Equal(shared, DataAccess.CreateCommand(Database.Store).CommandTimeout);
			// Join keeps the test from ending while the slow query still holds its connection.
			slow.Join();
		}

		[Fact]
		public void ExecutesIntoATypedDataSet()
		{
			// Clears group 8 first, so a rerun does not duplicate its two settings.
			DataAccess.ExecuteNonQuery(Database.Store, CommandType.Text, "DELETE FROM CONFIG_SETTING WHERE CONFIG_GROUP_ID = 8");
			DataAccess.ExecuteNonQuery(Database.Store, CommandType.Text,
				"INSERT INTO CONFIG_SETTING VALUES (8, 'Directory', '/var/uda'), (8, 'Enabled', '1')");
			// Passing a ConfigDataSet makes ExecuteDataset fill and return that typed set, so the
			// cast holds and the rows come back as CONFIG_SETTINGRow.
			ConfigDataSet settings = (ConfigDataSet)DataAccess.ExecuteDataset(Database.Store, CommandType.StoredProcedure, "ConfigSettingLoad",
				new ConfigDataSet(), Parameter("@configGroupID", 8));
			Assert.Equal(new[] { "Directory", "Enabled" }, settings.CONFIG_SETTING.Rows.Cast<ConfigDataSet.CONFIG_SETTINGRow>().Select(r => r.NAME));
			Assert.Equal("/var/uda", ((ConfigDataSet.CONFIG_SETTINGRow)settings.CONFIG_SETTING.Rows[0]).SETTING_VALUE);
		}

		[Fact]
		public void TransactionRollsBackOrCommits()
		{
			// CreateTransaction opens a transaction on the Store database. Calls that take it run
			// inside it and see its uncommitted insert, as the count of 1 and the single row show.
			MercuryDataTransaction rolledBack = DataAccess.CreateTransaction(Database.Store);
			DataAccess.ExecuteNonQuery(rolledBack, CommandType.Text, "INSERT INTO TEST_NOTE VALUES (@id, 'lilies')", Parameter("@id", 3));
			Assert.Equal(1, Convert.ToInt32(DataAccess.ExecuteScalar(rolledBack, CommandType.Text, "SELECT COUNT(*) FROM TEST_NOTE")));
			Assert.Single(DataAccess.ExecuteDataset(rolledBack, CommandType.Text, "SELECT * FROM TEST_NOTE").Tables[0].Rows);
			// After rollback the insert is gone (count 0), and the transaction can no longer run a
			// statement.
			rolledBack.Rollback();
			Assert.Equal(0, NoteCount());
			Assert.ThrowsAny<Exception>(() => DataAccess.ExecuteNonQuery(rolledBack, CommandType.Text, "DELETE FROM TEST_NOTE"));

			// StartTransaction takes a fresh connection; after Commit the row is kept, so the
			// count becomes 1.
			using (MercuryDataTransaction committed = DataAccess.StartTransaction(DataAccess.CreateConnection(Database.Store)))
			{
				DataAccess.ExecuteNonQuery(committed, CommandType.Text, "INSERT INTO TEST_NOTE VALUES (4, 'daisies')");
				committed.Commit();
			}
			Assert.Equal(1, NoteCount());

			// Disposing without Commit discards the insert, so the count stays at 1.
			using (MercuryDataTransaction disposed = DataAccess.CreateTransaction(Database.Store))
			{
				DataAccess.ExecuteNonQuery(disposed, CommandType.Text, "INSERT INTO TEST_NOTE VALUES (5, 'asters')");
			}
			Assert.Equal(1, NoteCount());
		}

		[Fact]
		public void GetNextCounterCountsUp()
		{
			// Each call returns one more than the last one for the same counter name.
			int first = DataAccess.GetNextCounter("TEST_COUNTER");
			Assert.Equal(first + 1, DataAccess.GetNextCounter("TEST_COUNTER"));
			// A counter name that has never been used, made unique by a GUID, starts at 1.
			Assert.Equal(1, DataAccess.GetNextCounter("NEW_COUNTER_" + Guid.NewGuid().ToString("N")));
		}
	}

	public class FileIndexTests
	{
		/// <summary>
		/// Builds an unsaved FILE_INDEX row with ASCII contents. A null folder leaves FilePath
		/// unset, which the default-folder test relies on.
		/// </summary>
		private static FileIndexDataset.FILE_INDEXRow AddFile(FileIndexDataset ds, string folder, string name, int sequence, string text)
		{
			FileIndexDataset.FILE_INDEXRow row = (FileIndexDataset.FILE_INDEXRow)ds.FILE_INDEX.NewRow();
			row.SEQUENCE_NUMBER = sequence;
			row.FILE_NAME = name;
			if (folder != null) row.FilePath = folder;
			row.FILE_TYP_ID = (int)FileType.Attachment;
			row.FILE_STATUS_ID = (int)FileStatus.Active;
			row.FileContents = System.Text.Encoding.ASCII.GetBytes(text);
			ds.FILE_INDEX.Rows.Add(row);
			return row;
		}

		[Fact]
		public void FilesAreSavedToDiskLoadedUpdatedAndDeleted()
		{
			string folder = TestFiles.NewFolder();
			FileIndex index = new FileIndex();
			FileIndexDataset ds = index.Create();
			FileIndexDataset.FILE_INDEXRow first = AddFile(ds, folder, "card.txt", 1, "Happy birthday");
			FileIndexDataset.FILE_INDEXRow second = AddFile(ds, folder, "route.pdf", 2, "%PDF");
			// Saving gives the rows positive IDs in insertion order and one shared FILE_GROUP_ID.
			// It also writes each row's contents under FilePath with its FILE_NAME.
			Assert.True(index.Save(ds));

			Assert.True(first.ID > 0 && second.ID > first.ID);
			Assert.Equal(first.FILE_GROUP_ID, second.FILE_GROUP_ID);
			Assert.Equal("Happy birthday", File.ReadAllText(Path.Combine(folder, "card.txt")));

			// The true argument loads the file contents with the row; FileExtension is taken from
			// FILE_NAME, so card.txt gives ".txt".
			FileIndexDataset loaded = index.Load(first.ID, true);
			FileIndexDataset.FILE_INDEXRow loadedRow = (FileIndexDataset.FILE_INDEXRow)loaded.FILE_INDEX.Rows[0];
			Assert.Equal("Happy birthday", System.Text.Encoding.ASCII.GetString(loadedRow.FileContents));
			Assert.Equal(".txt", loadedRow.FileExtension);

			// Loading by group returns both rows in the order they were saved.
			FileIndexDataset group = index.LoadByGroupID(first.FILE_GROUP_ID, true);
			Assert.Equal(new[] { "card.txt", "route.pdf" }, group.FILE_INDEX.Rows.Cast<FileIndexDataset.FILE_INDEXRow>().Select(r => r.FILE_NAME));
			Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(((FileIndexDataset.FILE_INDEXRow)group.FILE_INDEX.Rows[1]).FileContents));

			((FileIndexDataset.FILE_INDEXRow)group.FILE_INDEX.Rows[1]).FILE_STATUS_ID = (int)FileStatus.Deleted;
			// Saving a status change updates the row; Load with false then reads the row alone.
			Assert.True(index.Save(group));
			Assert.Equal((int)FileStatus.Deleted, ((FileIndexDataset.FILE_INDEXRow)index.Load(second.ID, false).FILE_INDEX.Rows[0]).FILE_STATUS_ID);

			// Delete with true removes both the row and its file; DeleteByGroupID does the same
			// for the remaining member of the group.
			Assert.True(index.Delete(first.ID, true));
			Assert.Empty(index.Load(first.ID, false).FILE_INDEX.Rows);
			Assert.False(File.Exists(Path.Combine(folder, "card.txt")));
			Assert.True(index.DeleteByGroupID(second.FILE_GROUP_ID, true));
			Assert.Empty(index.LoadByGroupID(second.FILE_GROUP_ID, false).FILE_INDEX.Rows);
			Assert.False(File.Exists(Path.Combine(folder, "route.pdf")));

			// After deletion the same file name can be saved again, and the new contents replace
			// the file on disk.
			FileIndexDataset again = index.Create();
			AddFile(again, folder, "route.pdf", 1, "%PDF again");
			Assert.True(index.Save(again));
			Assert.Equal("%PDF again", File.ReadAllText(Path.Combine(folder, "route.pdf")));
		}

		[Fact]
		public void FileWithoutPathGoesToTheDefaultFolder()
		{
			FileIndex index = new FileIndex();
			FileIndexDataset ds = index.Create();
			string name = Guid.NewGuid().ToString("N") + ".txt";
			FileIndexDataset.FILE_INDEXRow row = AddFile(ds, null, name, 1, "default folder");
			Assert.True(index.Save(ds));
			// With no FilePath the file lands in a FileIndex folder under the application path.
			// The GUID name keeps runs apart, and the row is then deleted along with its file.
			Assert.Equal("default folder", File.ReadAllText(Path.Combine(TestFiles.AppPath, "FileIndex", name)));
			Assert.True(index.Delete(row.ID, true));
		}

		[Fact]
		public void RowsThatBreakARuleAreRejectedAndNothingIsSaved()
		{
			string folder = TestFiles.NewFolder();
			FileIndex index = new FileIndex();
			FileIndexDataset ds = index.Create();
			FileIndexDataset.FILE_INDEXRow good = AddFile(ds, folder, "good.txt", 1, "fine");
			FileIndexDataset.FILE_INDEXRow noExtension = AddFile(ds, folder, "README", 2, "no extension");
			FileIndexDataset.FILE_INDEXRow badType = AddFile(ds, folder, "bad.txt", 3, "bad type");
			// 99 is outside the FileType values, so it triggers the enum check.
			badType.FILE_TYP_ID = 99;

			// One bad row fails the whole save. Save returns false and puts errors on the
			// offending columns. The good row keeps its negative unsaved ID, and no file reaches
			// the folder.
			Assert.False(index.Save(ds));
			Assert.Contains("FileExtension", noExtension.GetColumnError("FileExtension"));
			Assert.Equal("The value 99 is not valid for the field FileTypeID.", badType.GetColumnError("FILE_TYP_ID"));
			Assert.True(good.ID < 0);
			Assert.Empty(Directory.GetFiles(folder));
		}
	}
}
