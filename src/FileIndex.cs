using CALBETEC.Mercury.Common.Data;
using System;
using System.Data;
using System.IO;
using System.Collections;

namespace CALBETEC.Mercury.Common
{
    /// <summary>
    /// Provides methods for managing file records in the [Mercury].[dbo].[FILE_INDEX] table.
    /// </summary>
    public class FileIndex : MercuryDataComponentBase
    {
		/// <summary>
		/// Set only for the length of a Delete or DeleteByGroupID call and cleared in their finally
		/// blocks, so a plain Save never removes files from disk.
		/// </summary>
		private bool _deleteFromDisk = false;
		/// <summary>
		/// Filled by BeforeUpdate and read by AfterUpdate. It is replaced on every update, and left
		/// empty when _deleteFromDisk is not set, so a later Save never deletes an earlier list.
		/// </summary>
		private ArrayList _filesToDelete = new ArrayList();
		
        /// <summary>
        /// Initializes a new instance of the FileIndex class.
        /// </summary>
		public FileIndex() : base(Database.Store)
		{
			DataSetTableName = "FILE_INDEX";
			DeleteCommandText = "FileIndexDelete";
			InsertCommandText = "FileIndexInsert";
			UpdateCommandText = "FileIndexUpdate";
			// Every save runs in a transaction, so the rows written for a group and the counter
			// they share are committed together.
			AlwaysUseTransactions = true;
		}

		/// <summary>
		/// Returns an empty, in-memory representation of a file.
		/// </summary>
		/// <returns>A <see cref="CALBETEC.Mercury.Common.FileIndexDataset" /> containing the resulting files.</returns>
		public FileIndexDataset Create()
		{
			return new FileIndexDataset();
		}

		/// <summary>
		/// Returns the files belonging to a common group.
		/// </summary>
		/// <param name="groupID">The foreign key identifying the group of linked files.</param>
		/// <param name="loadFileContents">Indication of whether or not to read the files from disk.</param>
		/// <returns>The files matching the specified criteria.  Empty dataset if no matches are found.</returns>
		public FileIndexDataset LoadByGroupID(int groupID, bool loadFileContents)
		{
			FileIndexDataset returnDataSet;

			try 
			{
				try
				{
					returnDataSet = (FileIndexDataset) DataAccess.ExecuteDataset
						(Database, CommandType.StoredProcedure, "FileIndexLoadByGroupID", 
						new FileIndexDataset(), 
						DataAccess.CreateParameter(Database, "@GroupID", groupID));
				}
				catch( Exception ex )
				{
					throw new MercuryException(MercuryErrorCode.DatabaseError, ex);
				}

				if (loadFileContents)
				{
					LoadContents(returnDataSet);
				}

				return returnDataSet;
			}
			catch (MercuryException mercEx)
			{
				Log.Write(LogLevel.Error, mercEx.Message, mercEx);
				throw;
			}
			catch (Exception ex)
			{
				Log.Write(LogLevel.Error, MercuryException.GetErrorDescription(MercuryErrorCode.Unknown), ex);
				throw new MercuryException(MercuryErrorCode.Unknown, ex);
			}
		}

		/// <summary>
		/// Returns a single file.
		/// </summary>
		/// <param name="fileID">The primary key identifying the linked file.</param>
		/// <param name="loadFileContents">Indication of whether or not to read the file from disk.</param>
		/// <returns>The file matching the specified criteria.  Empty dataset if no match is found.</returns>
		public FileIndexDataset Load(int fileID, bool loadFileContents)
		{
			FileIndexDataset returnDataSet;
			try
			{
				try
				{
					returnDataSet = (FileIndexDataset) DataAccess.ExecuteDataset
						(Database, CommandType.StoredProcedure, "FileIndexLoad", 
						new FileIndexDataset(), 
						DataAccess.CreateParameter(Database, "@FileID", fileID));
				}
				catch( Exception ex )
				{
					throw new MercuryException(MercuryErrorCode.DatabaseError, ex);
				}

				if (loadFileContents)
				{
					LoadContents(returnDataSet);
				}

				return returnDataSet;
			}
			catch (MercuryException mercEx)
			{
				Log.Write(LogLevel.Error, mercEx.Message, mercEx);
				throw;
			}
			catch (Exception ex)
			{
				Log.Write(LogLevel.Error, MercuryException.GetErrorDescription(MercuryErrorCode.Unknown), ex);
				throw new MercuryException(MercuryErrorCode.Unknown, ex);
			}
		}


		/// <summary>
		/// Removes the specified file from [Mercury].[FILE_INDEX] and optionally removes the file from disk.
		/// </summary>
		/// <param name="fileID">The primary key of the file record to remove.</param>
		/// <param name="deleteFromDisk">Indication of whether or not to delete the file from disk.</param>
		/// <returns>True on success and logs any errors on failure.</returns>
		public bool Delete(int fileID, bool deleteFromDisk)
		{
			return Delete(fileID, deleteFromDisk, null);
		}

		/// <summary>
		/// Removes the specified file from [Mercury].[FILE_INDEX] and optionally removes the file from disk.
		/// </summary>
		/// <param name="fileID">The primary key of the file record to remove.</param>
		/// <param name="deleteFromDisk">Indication of whether or not to delete the file from disk.</param>
		/// <param name="mercTransaction">The database transaction in which to perform the delete.</param>
		/// <returns>True on success and logs any errors on failure.</returns>
		public bool Delete(int fileID, bool deleteFromDisk, MercuryDataTransaction mercTransaction)
		{
			bool returnStatus;
			try
			{
				_deleteFromDisk = deleteFromDisk;
				FileIndexDataset deleteFile = Load(fileID, false);
				// Marking rows deleted, rather than removing them, keeps their original values.
				// BeforeUpdate needs those to read the physical file names.
				foreach(FileIndexDataset.FILE_INDEXRow fileRow in deleteFile.FILE_INDEX.Rows)
				{
					fileRow.Delete();
				}
				// Save runs the base update pipeline, which calls BeforeUpdate with
				// _deleteFromDisk already set. The files are removed in AfterUpdate, once the rows
				// have been written.
				Save(deleteFile, mercTransaction);
				returnStatus = true;
			}
			catch (Exception ex)
			{
				Log.Write(LogLevel.Error, MercuryException.GetErrorDescription(MercuryErrorCode.Unknown), ex);
				throw new MercuryException(MercuryErrorCode.Unknown, ex);
			}
			finally
			{
				// Reset even when the load or save throws, so a failed delete cannot leave later
				// saves deleting files.
				_deleteFromDisk = false;
			}
			return returnStatus;
		}

		/// <summary>
		/// Removes all files of a group from [Mercury].[FILE_INDEX] and optionally removes the files from disk.
		/// </summary>
		/// <param name="groupID">The key of the file group to remove.</param>
		/// <param name="deleteFromDisk">Indication of whether or not to delete the file from disk.</param>
		/// <returns>True on success and logs any errors on failure.</returns>
		public bool DeleteByGroupID(int groupID, bool deleteFromDisk)
		{
			return DeleteByGroupID(groupID, deleteFromDisk, null);
		}

		/// <summary>
		/// Removes all files of a group from [Mercury].[FILE_INDEX] and optionally removes the files from disk.
		/// </summary>
		/// <param name="groupID">The key of the file group to remove.</param>
		/// <param name="deleteFromDisk">Indication of whether or not to delete the file from disk.</param>
		/// <param name="mercTransaction">The database transaction in which to perform the delete.</param>
		/// <returns>True on success and logs any errors on failure.</returns>
		public bool DeleteByGroupID(int groupID, bool deleteFromDisk, MercuryDataTransaction mercTransaction)
		{
			bool returnStatus;
			try
			{
				_deleteFromDisk = deleteFromDisk;
				FileIndexDataset deleteFile = LoadByGroupID(groupID, false);
				foreach(FileIndexDataset.FILE_INDEXRow fileRow in deleteFile.FILE_INDEX.Rows)
				{
					fileRow.Delete();
				}
				Save(deleteFile, mercTransaction);
				returnStatus = true;
			}
			catch (Exception ex)
			{
				Log.Write(LogLevel.Error, MercuryException.GetErrorDescription(MercuryErrorCode.Unknown), ex);
				throw new MercuryException(MercuryErrorCode.Unknown, ex);
			}
			finally
			{
				_deleteFromDisk = false;
			}
			return returnStatus;
		}

        /// <summary>
        /// Customizes the preparation process-specific to this class.
        /// </summary>
        /// <param name="dataSet">The dataset that needs validating.</param>
		protected override void ValidateDataSet(DataSet dataSet)
		{
			FileIndexDataset indexDataSet = (FileIndexDataset) dataSet;
			string errText;
			// Sentinel meaning no group number has been taken yet. It lets every added row in one
			// save share a single counter value.
			int groupID = int.MinValue;

			foreach (FileIndexDataset.FILE_INDEXRow file in indexDataSet.FILE_INDEX.Rows)
			{
				try
				{
					Log.Write(LogLevel.Debug, "Validating FileID {0}", file.ID);

					// Trim values
					if (!file.IsFILE_NAMENull()) file.FILE_NAME = file.FILE_NAME.Trim();
					// Trimming runs before the null and path checks below, so padded names are
					// treated the same as unpadded ones.
					if (!file.IsPHYSICAL_FILE_NAMENull()) file.PHYSICAL_FILE_NAME = file.PHYSICAL_FILE_NAME.Trim();
					if (!file.IsFileExtensionNull()) file.FileExtension = file.FileExtension.Trim();
					if (!file.IsFilePathNull()) file.FilePath = file.FilePath.Trim();

					// Validate file status
					if (!Enum.IsDefined(typeof(FileStatus), (FileStatus) file.FILE_STATUS_ID))
					{
						errText = string.Format(Resources.GetString("IDLS_INVALID_ENUM_VALUE"), file.FILE_STATUS_ID, "FileStatusID");
						Log.Write(LogLevel.Debug, errText);
						file.SetColumnError(indexDataSet.FILE_INDEX.FILE_STATUS_IDColumn, errText);
					}

					switch (file.RowState)
					{
						case DataRowState.Added :
							// Apply a group id if it isn't already done.
							if (groupID == int.MinValue)
							{
								// Counted once per save. For example, three new rows in one
								// dataset all receive the same group number.
								groupID = DataAccess.GetNextCounter("FILE_GROUP");
							}
							// Ensure a group id is applied to each file row
							file.FILE_GROUP_ID = groupID;

							// Validate file type
							if (!Enum.IsDefined(typeof(FileType), (FileType) file.FILE_TYP_ID))
							{
								errText = string.Format(Resources.GetString("IDLS_INVALID_ENUM_VALUE"), file.FILE_TYP_ID, "FileTypeID");
								Log.Write(LogLevel.Debug, errText);
								file.SetColumnError(indexDataSet.FILE_INDEX.FILE_TYP_IDColumn, errText);
							}
							if (file.IsFileContentsNull())
							{
								// A row with no contents refers to a file already on disk. The
								// physical name is therefore required and must exist, and the
								// display name defaults to its file-name part.
								if (file.IsPHYSICAL_FILE_NAMENull()) 
								{
									errText = "The PhysicalFileName must be supplied when the FileContents field is null on an insert.";
									Log.Write(LogLevel.Debug, errText);
									file.SetColumnError(indexDataSet.FILE_INDEX.PHYSICAL_FILE_NAMEColumn, errText);
								}
									// Must already exist since the FileContents is null.
								else if (!System.IO.File.Exists(file.PHYSICAL_FILE_NAME)) 
								{
									errText = string.Format("The file {0} was not found.",file.PHYSICAL_FILE_NAME);
									Log.Write(LogLevel.Debug, errText);
									file.SetColumnError(indexDataSet.FILE_INDEX.PHYSICAL_FILE_NAMEColumn, errText);
								}
								else if (file.IsFILE_NAMENull())
								{
									file.FILE_NAME = Path.GetFileName(file.PHYSICAL_FILE_NAME);
								}
							}
							else
							{
								// A row with contents is written to disk after the save, so its
								// physical location is built here from FilePath and FILE_NAME
								// rather than being supplied.
								if (!file.IsPHYSICAL_FILE_NAMENull()) 
								{
									errText = "The PhysicalFileName cannot be specified when the file does not already exist.";
									Log.Write(LogLevel.Debug, errText);
									file.SetColumnError(indexDataSet.FILE_INDEX.PHYSICAL_FILE_NAMEColumn, errText);
								}
								else
								{
									if (!file.IsFilePathNull()) 
									{
										// Set the path correctly
										if (file.FilePath.Substring(file.FilePath.Length - 1,1) != "\\")
										{
											file.FilePath += "\\";
										}
									}
									else
									{
										// Without a path the file goes to the default folder.
										file.FilePath = LocalConfiguration.GetMercuryApplicationPath() + "FileIndex\\";
									}
									// Build the physical file path from the path and filename if it was supplied
									if (!file.IsFILE_NAMENull()) file.PHYSICAL_FILE_NAME = file.FilePath + file.FILE_NAME;

									// Check extension
									if (file.IsFileExtensionNull())
									{
										// An index of 0 means the only dot is the first character,
										// as in ".cfg", which is not taken as an extension. For
										// "report.pdf" the extension becomes ".pdf".
										if (file.IsFILE_NAMENull() || (file.FILE_NAME.LastIndexOf(".") <= 0))
										{
											errText = "The FileExtension field must be supplied on an insert when the FileName is not specified.";
											Log.Write(LogLevel.Debug, errText);
											file.SetColumnError(indexDataSet.FILE_INDEX.FileExtensionColumn, errText);
										}
										else
										{
											file.FileExtension =  file.FILE_NAME.Substring(file.FILE_NAME.LastIndexOf("."));
										}
									}
									else
									{
										// Check to see if the extension was prefixed with a period.
										if (file.FileExtension.Substring(0,1) != ".")
										{
											file.FileExtension = "." + file.FileExtension;
										}
									}
								}
							}
							break;
						case DataRowState.Modified :
							// These fields cannot be modified on an update.
							if (file.FILE_GROUP_ID != (int) file[indexDataSet.FILE_INDEX.FILE_GROUP_IDColumn,
								DataRowVersion.Original])
							{
								errText = "The FileGroupID cannot be updated once the File has been saved.";
								Log.Write(LogLevel.Debug, errText);
								file.SetColumnError(indexDataSet.FILE_INDEX.FILE_GROUP_IDColumn, errText);
							}
							else
							{
								// Records the group of an existing row, so that rows added later
								// in the same loop join that group instead of taking a new
								// counter.
								groupID = file.FILE_GROUP_ID; // in case default group id needs to be applied to the default group
							}
							if (file.SEQUENCE_NUMBER != (int) file[indexDataSet.FILE_INDEX.SEQUENCE_NUMBERColumn,
								DataRowVersion.Original])
							{
								errText = "The SequenceNumber cannot be updated once the File has been saved.";
								Log.Write(LogLevel.Debug, errText);
								file.SetColumnError(indexDataSet.FILE_INDEX.SEQUENCE_NUMBERColumn, errText);
							}
							// Values are compared as strings against the original. A null original
							// becomes an empty string, so a null to null compare may not match.
							if (file.FILE_NAME != file[indexDataSet.FILE_INDEX.FILE_NAMEColumn,
								DataRowVersion.Original].ToString())
							{
								errText = "The FileName cannot be updated once the File has been saved.";
								Log.Write(LogLevel.Debug, errText);
								file.SetColumnError(indexDataSet.FILE_INDEX.FILE_NAMEColumn, errText);
							}
							if (file.PHYSICAL_FILE_NAME != file[indexDataSet.FILE_INDEX.PHYSICAL_FILE_NAMEColumn,
								DataRowVersion.Original].ToString())
							{
								errText = "The PhysicalFileName cannot be updated once the File has been saved.";
								Log.Write(LogLevel.Debug, errText);
								file.SetColumnError(indexDataSet.FILE_INDEX.PHYSICAL_FILE_NAMEColumn, errText);
							}
							if (file.FILE_TYP_ID != (int) file[indexDataSet.FILE_INDEX.FILE_TYP_IDColumn,
								DataRowVersion.Original])
							{
								errText = "The FileTypeID cannot be updated once the File has been saved.";
								Log.Write(LogLevel.Debug, errText);
								file.SetColumnError(indexDataSet.FILE_INDEX.FILE_TYP_IDColumn, errText);
							}
							break;
						// Deleted and unchanged rows are trimmed and status-checked only. No group
						// or file rules apply to them.
						default:
							break;
					}
				}
				catch (Exception ex)
				{
					Log.Write(LogLevel.Error, ex.Message, ex);
					// Written as "throw ex", so the stack trace restarts here.
					throw ex;
				}
			}

			// Runs after the per-row checks, so the column errors set above are visible to the
			// base validation.
			base.ValidateDataSet(indexDataSet);
		}

        /// <summary>
        /// Customizes the command-specific to this class.
        /// </summary>
        /// <param name="command">The command needing parameter initialization.</param>
		protected override void PrepareDeleteCommand(IDbCommand command)
		{
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@RETURN_VALUE", DbType.Int32, 4, ParameterDirection.ReturnValue, 0, 0, "", DataRowVersion.Current, null));
			// The original row version is used because deleted rows have no current values.
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@FileID", DbType.Int32, 4, ParameterDirection.Input, 0, 0, "ID", DataRowVersion.Original, null));

			// call the base class
			base.PrepareDeleteCommand(command);
		}

        /// <summary>
        /// Customizes the command-specific to this class.
        /// </summary>
        /// <param name="command">The command needing parameter initialization.</param>
		protected override void PrepareInsertCommand(IDbCommand command)
		{
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@RETURN_VALUE", DbType.Int32, 4, ParameterDirection.ReturnValue, 0, 0, "", DataRowVersion.Current, null));
			// Output parameter: the database returns the new ID into the row's ID column.
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@FileID", DbType.Int32, 4, ParameterDirection.Output, 0, 0, "ID", DataRowVersion.Current, null));
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@FileGroupID", DbType.Int32, 4, "FILE_GROUP_ID"));
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@SequenceNumber", DbType.Int32, 4, "SEQUENCE_NUMBER"));
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@FileName", DbType.String, 255, "FILE_NAME"));
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@PhysicalFileName", DbType.String, 255, "PHYSICAL_FILE_NAME"));
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@FileTypeID", DbType.Int32, 4, "FILE_TYP_ID"));
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@FileStatusID", DbType.Byte, 1, "FILE_STATUS_ID"));
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@FilePath", DbType.String, 255, "FilePath"));
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@FileExtension", DbType.String, 20, "FileExtension"));

			// call the base class
			base.PrepareInsertCommand(command);
		}

        /// <summary>
        /// Customizes the command-specific to this class.
        /// </summary>
        /// <param name="command">The command needing parameter initialization.</param>
		protected override void PrepareUpdateCommand(IDbCommand command)
		{
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@RETURN_VALUE", DbType.Int32, 4, ParameterDirection.ReturnValue, 0, 0, "", DataRowVersion.Current, null));
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@FileID", DbType.Int32, 4, "ID"));
			// Only the status is sent on update, which fits the rule in ValidateDataSet that the
			// other columns never change.
			command.Parameters.Add(DataAccess.CreateParameter(Database, "@FileStatusID", DbType.Byte, 1, "FILE_STATUS_ID"));

			// call the base class
			base.PrepareUpdateCommand(command);
		}

        /// <summary>
        /// Provides custom functionality for an update action.
        /// </summary>
        /// <param name="dataSet">The dataset containing records to save to persistent storage.</param>
        /// <param name="mercuryDataTransaction">The database transaction in which to perform the update.</param>
		protected override void BeforeUpdate(DataSet dataSet, MercuryDataTransaction mercuryDataTransaction)
		{
			try
			{
				_filesToDelete = new ArrayList();
				if (_deleteFromDisk)
				{

					FileIndexDataset indexDataSet = (FileIndexDataset) dataSet;
					// The names are collected before the update, while the deleted rows and their
					// original values are still present in the table.
					FileIndexDataset.FILE_INDEXRow [] deletedFiles = (FileIndexDataset.FILE_INDEXRow []) indexDataSet.FILE_INDEX.Select(null, null, DataViewRowState.Deleted);

					foreach (FileIndexDataset.FILE_INDEXRow deleteFile in deletedFiles)
					{
						_filesToDelete.Add(deleteFile[indexDataSet.FILE_INDEX.PHYSICAL_FILE_NAMEColumn, DataRowVersion.Original].ToString());
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(LogLevel.Error, "Unable to prepare list of files to delete.", ex);
				throw ex;
			}

			base.BeforeUpdate(dataSet, mercuryDataTransaction);
		}

        /// <summary>
        /// Provides custom functionality for an update action.
        /// </summary>
        /// <param name="dataSet">The dataset containing records to save to persistent storage.</param>
        /// <param name="mercuryDataTransaction">The database transaction in which to perform the update.</param>
		protected override void AfterUpdate(DataSet dataSet, MercuryDataTransaction mercuryDataTransaction)
		{
			try
			{
				FileIndexDataset indexDataSet = (FileIndexDataset) dataSet;
				if (indexDataSet != null)
				{
					// Contents are written after the database update, so a failed insert leaves no
					// new file behind. A failed disk write, however, happens after the rows are
					// already saved.
					SaveContents(indexDataSet);
				}
				// Rows whose physical name was null give an empty string here, and File.Delete
				// throws on that.
				foreach (string fileName in _filesToDelete)
				{
					Log.Write(LogLevel.Debug, "Deleting File " + fileName);
					System.IO.File.Delete(fileName);
				}
			}
			catch (Exception ex)
			{
				Log.Write(LogLevel.Error, "Failed to modify files on disk.", ex);
				throw ex;
			}

			base.AfterUpdate(dataSet, mercuryDataTransaction);
		}

		/// <summary>
		/// Loads the file contents from the files at the physical paths in the dataset.
		/// </summary>
		/// <param name="fileDataset">The set of files to load with physical file contents.</param>
		private void LoadContents(FileIndexDataset fileDataset)
		{
			FileStream fileStream;
			byte[] fileContents;

			try
			{
				foreach(FileIndexDataset.FILE_INDEXRow file in fileDataset.FILE_INDEX.Rows)
				{
					// A missing file does not stop the load. It sets a column error that
					// AcceptChanges below leaves in place.
					if (System.IO.File.Exists(file.PHYSICAL_FILE_NAME)) 
					{
						Log.Write(LogLevel.Verbose, "Opening File " + file.PHYSICAL_FILE_NAME);
						fileStream = System.IO.File.OpenRead(file.PHYSICAL_FILE_NAME);
						try
						{
							fileContents = new byte[fileStream.Length];
							// A single Read call with an int cast, so the file must be under 2 GB.
							fileStream.Read(fileContents, 0, (int) fileStream.Length);
							file.FileContents = fileContents;
							Log.Write(LogLevel.Verbose, "File contents loaded.");
							// The extension is taken from the physical name, which overrides any
							// stored value.
							file.FileExtension = Path.GetExtension(file.PHYSICAL_FILE_NAME);
						}
						finally
						{
							fileStream.Close();
							Log.Write(LogLevel.Verbose, "File " + fileStream.Name + " closed");
						}
					}
					else
					{
						Log.Write(LogLevel.Debug, "File " + file.PHYSICAL_FILE_NAME + " does not exist.");
						file.SetColumnError(fileDataset.FILE_INDEX.PHYSICAL_FILE_NAMEColumn, "Specified File does not exist.");
					}
					
				}
				// Clears the Modified state caused by filling FileContents and FileExtension, so a
				// later Save does not treat loaded rows as updates.
				fileDataset.AcceptChanges();
			}
			catch(Exception ex)
			{
				Log.Write(LogLevel.Error, ex.Message, ex);
				throw ex;
			}
		}


		/// <summary>
		/// Saves FileContents to a file if not null or empty.
		/// </summary>
		/// <param name="fileDataset">The dataset containing file contents to save.</param>
		private void SaveContents(FileIndexDataset fileDataset)
		{
			try
			{
				string strPath;
				System.IO.FileStream fileStream;
				byte[] fileContents;
				foreach (FileIndexDataset.FILE_INDEXRow file in fileDataset.FILE_INDEX.Rows)
				{
					if (!file.IsFileContentsNull())
					{
						if (System.IO.File.Exists(file.PHYSICAL_FILE_NAME))
						{
							// Clears read-only and similar flags so that File.Create can overwrite
							// the existing file.
							System.IO.File.SetAttributes(file.PHYSICAL_FILE_NAME, System.IO.FileAttributes.Normal);
						}
						else
						{
							strPath = Path.GetDirectoryName(file.PHYSICAL_FILE_NAME);
							if (!System.IO.Directory.Exists(strPath))
							{
								Log.Write(LogLevel.Debug, "Directory " + strPath  + " does not exist.  Creating directory");
								System.IO.Directory.CreateDirectory(strPath);
							}
						}
						Log.Write(LogLevel.Verbose, "Opening File " + file.PHYSICAL_FILE_NAME + " to save contents.");
						// File.Create truncates any existing file, so earlier contents are
						// replaced. The directory was created above if it was missing.
						fileStream = System.IO.File.Create(file.PHYSICAL_FILE_NAME);
						try
						{
							fileContents = file.FileContents;
							fileStream.Write(fileContents, 0 , fileContents.Length);
							Log.Write(LogLevel.Debug, "File contents saved.");                            
						}
						finally
						{
							fileStream.Close();
							Log.Write(LogLevel.Debug, "File " + fileStream.Name + " closed");
						}
					}
				}
			}
			catch (Exception ex)
			{
				Log.Write(LogLevel.Error, ex.Message, ex);
				throw ex;
			}
		}
    }
}
