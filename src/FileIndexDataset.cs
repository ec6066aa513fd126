/*
 * Typed DataSet with one FILE_INDEX table whose ID column is an auto-incrementing primary key that
 * counts down from -1. The constructor builds the table and keeps it in a field for the typed
 * property, and Clone points that field at the clone's own table. The table's overrides make each
 * row a FILE_INDEXRow, whose properties read and write cells by column name. The Is...Null helpers
 * cover the string and byte columns; the int getters cast directly.
 */
using System;
using System.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Typed DataSet of FILE_INDEX rows. FilePath, FileExtension and FileContents describe the file
	/// on disk; FileContents is never stored in the database.
	/// </summary>
	[Serializable]
	public class FileIndexDataset : DataSet
	{
		/// <summary>
		/// Set in the constructor and reset by Clone, so it always refers to the table inside this
		/// set.
		/// </summary>
		private FILE_INDEXDataTable _tableFILE_INDEX;

		public FileIndexDataset()
		{
			_tableFILE_INDEX = new FILE_INDEXDataTable();
			Tables.Add(_tableFILE_INDEX);
		}

		public FILE_INDEXDataTable FILE_INDEX
		{
			get { return _tableFILE_INDEX; }
		}

		public override DataSet Clone()
		{
			FileIndexDataset cln = (FileIndexDataset)base.Clone();
			// Taken again from the clone by name so the clone does not share this set's table.
			cln._tableFILE_INDEX = (FILE_INDEXDataTable)cln.Tables["FILE_INDEX"];
			return cln;
		}

		public class FILE_INDEXDataTable : DataTable
		{
			public FILE_INDEXDataTable() : base("FILE_INDEX")
			{
				// New rows take negative IDs until the insert returns the real one, so that rows
				// merged back after validation still match on the key.
				DataColumn id = Columns.Add("ID", typeof(int));
				// Seed -1 and step -1 give successive new rows -1, -2, -3, which keeps them apart
				// from any positive key already loaded.
				id.AutoIncrement = true;
				id.AutoIncrementSeed = -1;
				id.AutoIncrementStep = -1;
				// As primary key, ID must be unique and non-null, so Rows.Find works on it and
				// adding a row with a duplicate ID throws ConstraintException.
				PrimaryKey = new DataColumn[] { id };
				Columns.Add("FILE_GROUP_ID", typeof(int));
				Columns.Add("SEQUENCE_NUMBER", typeof(int));
				Columns.Add("FILE_NAME", typeof(string));
				Columns.Add("PHYSICAL_FILE_NAME", typeof(string));
				Columns.Add("FILE_TYP_ID", typeof(int));
				Columns.Add("FILE_STATUS_ID", typeof(int));
				Columns.Add("FilePath", typeof(string));
				Columns.Add("FileExtension", typeof(string));
				// Holds the raw bytes of the file; the column accepts DBNull when no contents are
				// set.
				Columns.Add("FileContents", typeof(byte[]));
			}

			/// <summary>
			/// Each accessor looks its column up by name on every call.
			/// </summary>
			public DataColumn FILE_GROUP_IDColumn { get { return Columns["FILE_GROUP_ID"]; } }
			public DataColumn SEQUENCE_NUMBERColumn { get { return Columns["SEQUENCE_NUMBER"]; } }
			public DataColumn FILE_NAMEColumn { get { return Columns["FILE_NAME"]; } }
			public DataColumn PHYSICAL_FILE_NAMEColumn { get { return Columns["PHYSICAL_FILE_NAME"]; } }
			public DataColumn FILE_TYP_IDColumn { get { return Columns["FILE_TYP_ID"]; } }
			public DataColumn FILE_STATUS_IDColumn { get { return Columns["FILE_STATUS_ID"]; } }
			public DataColumn FileExtensionColumn { get { return Columns["FileExtension"]; } }

			/// <summary>
			/// DataTable.Clone and Copy build the new table through this method, so copies stay
			/// FILE_INDEXDataTable and the cast in Clone holds.
			/// </summary>
			protected override DataTable CreateInstance()
			{
				return new FILE_INDEXDataTable();
			}

			/// <summary>
			/// Together with NewRowFromBuilder, this makes NewRow and loaded rows FILE_INDEXRow
			/// instances.
			/// </summary>
			protected override Type GetRowType()
			{
				return typeof(FILE_INDEXRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new FILE_INDEXRow(builder);
			}
		}

		public class FILE_INDEXRow : DataRow
		{
			internal FILE_INDEXRow(DataRowBuilder rb) : base(rb)
			{
			}

			public int ID
			{
				// Never DBNull on a row made by NewRow, because the auto-increment fills it in at
				// creation.
				get { return (int)this["ID"]; }
				set { this["ID"] = value; }
			}

			public int FILE_GROUP_ID
			{
				// The int cast throws InvalidCastException when the cell is DBNull, and these int
				// columns have no null check here, so callers read them only once they are set.
				get { return (int)this["FILE_GROUP_ID"]; }
				set { this["FILE_GROUP_ID"] = value; }
			}

			public int SEQUENCE_NUMBER
			{
				get { return (int)this["SEQUENCE_NUMBER"]; }
				set { this["SEQUENCE_NUMBER"] = value; }
			}

			public string FILE_NAME
			{
				get { return (string)this["FILE_NAME"]; }
				set { this["FILE_NAME"] = value; }
			}

			public string PHYSICAL_FILE_NAME
			{
				get { return (string)this["PHYSICAL_FILE_NAME"]; }
				set { this["PHYSICAL_FILE_NAME"] = value; }
			}

			public int FILE_TYP_ID
			{
				get { return (int)this["FILE_TYP_ID"]; }
				set { this["FILE_TYP_ID"] = value; }
			}

			public int FILE_STATUS_ID
			{
				get { return (int)this["FILE_STATUS_ID"]; }
				set { this["FILE_STATUS_ID"] = value; }
			}

			public string FilePath
			{
				get { return (string)this["FilePath"]; }
				set { this["FilePath"] = value; }
			}

			public string FileExtension
			{
				get { return (string)this["FileExtension"]; }
				set { this["FileExtension"] = value; }
			}

			public byte[] FileContents
			{
				get { return (byte[])this["FileContents"]; }
				set { this["FileContents"] = value; }
			}

			/// <summary>
			/// Call the matching check before reading a string or byte property, since its getter's
			/// cast throws on DBNull.
			/// </summary>
			public bool IsFILE_NAMENull() { return IsNull("FILE_NAME"); }
			public bool IsPHYSICAL_FILE_NAMENull() { return IsNull("PHYSICAL_FILE_NAME"); }
			public bool IsFilePathNull() { return IsNull("FilePath"); }
			public bool IsFileExtensionNull() { return IsNull("FileExtension"); }
			public bool IsFileContentsNull() { return IsNull("FileContents"); }
		}
	}
}
