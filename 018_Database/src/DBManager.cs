using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using DBUtil.Win32API;
using Database.Object;

namespace Database
{
	public sealed class DBManager  
	{
		private static object _singletonLock = new object();
		/// <summary>
		/// Static and null until SetConnectionURL is called; every connection in this class is
		/// built from it, so that call must come before any database method.
		/// </summary>
		private static string DBConnectionURL = null;
		private static DBManager _instance = null;
	    /// <summary>
	    /// Written by LoadContentsWithQuery and FastInsertObjectList and printed by the error logs
	    /// of the transaction methods. It is one field on the shared instance, so a logged value is
	    /// whatever was written last, possibly by an earlier or concurrent call.
	    /// </summary>
	    private string queryString;
	    
	    public static DBManager Instance
		{
			get
			{
				if(null == _instance)
				{
	        		lock (_singletonLock)
	        		{
						if (_instance == null)
							_instance = new DBManager();				// thread-safe singleton
					}
				}
				return _instance;
			}
		}
	
		/// <summary>
		/// Names the statements ExecuteDBCommand knows. Begin and Commit have no case there, so
		/// passing them runs nothing.
		/// </summary>
		public enum _dbCommandEnum
		{
			Begin,
			Commit,
			Vacuum,
			CountChangesOn,
			CountChangesOff,
			SynchronousNORMAL,
			SynchronousFULL,
			SynchronousOff,
			NormalLockMode,
			ExclusiveLockMode,
			DBCMD_PRAGMA_CACHE_SIZE_SET,
			DBCMD_PRAGMA_TEMP_STORE_MEMORY,
			DBCMD_PRAGMA_SYNC_OFF = SynchronousOff
		}
		
		// A pragma holds only for the connection that runs it, and each operation opens its own
		// connection, so every pragma set through ExecutePRAGMACommand is run again on each
		// connection as it opens.
		private readonly List<_dbCommandEnum> _pragmaCommands = new List<_dbCommandEnum>();

		/// <summary>
		/// SQLiteConnection.Changed is a static event and fires for every SQLiteConnection in the
		/// process, including ones opened outside this class. The constructor is private and runs
		/// once for the singleton, so the handler is attached once.
		/// </summary>
		private DBManager()
		{
			SQLiteConnection.Changed += new SQLiteConnectionEventHandler(OnConnectionChanged);
		}

		/// <summary>
		/// Reacts only to the Opened event type and replays the recorded commands in list order, so
		/// a later setting overrides an earlier opposite one. It holds the list lock during replay,
		/// so ExecutePRAGMACommand cannot reorder the list while a connection is being set up.
		/// </summary>
		private void OnConnectionChanged(object sender, ConnectionEventArgs e)
		{
			if (e.EventType != SQLiteConnectionEventType.Opened)
				return;
			lock (_pragmaCommands)
			{
				foreach (_dbCommandEnum pragma in _pragmaCommands)
					ExecuteDBCommand((SQLiteConnection)sender, pragma);
			}
		}

		/// <summary>
		/// Counts sqlite_master rows with the given name, so any schema object of that name counts,
		/// not only a table. It returns true only when the count is not zero and nothing threw. Any
		/// failure, including failing to open, also gives false, so a caller cannot tell an error
		/// from a missing table. It takes lock(this), as CreateTable and ExecutePRAGMACommand do.
		/// </summary>
		public bool CheckTables(string tableName)
		{
			try
			{
				lock(this)
				{
					//Open the database
		            using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
		            {						
						DBConnect.Open();

					    try
					    {
				            SQLiteCommand command = DBConnect.CreateCommand();
				            command.CommandText = "select count(*) from sqlite_master where name=@tableName";
				            command.Parameters.AddWithValue("@tableName", tableName);
				            // ExecuteScalar returns the count as a number, and its text form is
				            // compared with "0".
				            if (command.ExecuteScalar().ToString().Equals("0"))
				            {
				                // The early close is followed by the finally block, which closes
				                // again before the method returns false.
				                DBConnect.Close();
				                return false;
				            }
				        }
				        catch (System.Exception e)
				        {
				            Win32.OutputDebugString("DBManager Exception - CheckTables(String tableName): " + e.ToString());
				            return false;
				        }
						finally
				        {					
							DBConnect.Close();						
						}
				    }

				    return true;
				}
			}
			catch (System.Exception e)
		    {
		        Win32.OutputDebugString("DBManager Exception - CheckTables(String tableName): " + e.ToString());
				return false;
		    }
		}

		/// <summary>
		/// Builds one CREATE TABLE statement by string concatenation. Example: table T with column
		/// Title of type text marked unique and column Ref marked as a foreign key to R(K) gives
		/// "Create Table T( ID integer PRIMARY KEY AUTOINCREMENT , Title text UNIQUE, Ref integer,
		/// FOREIGN KEY (Ref) REFERENCES R(K) On Delete Cascade)". Failures are only logged, so a
		/// caller learns nothing and may use CheckTables afterwards.
		/// </summary>
		public void CreateTable(string tableName, DBSchema.ColumnInfo[] columnsInfo)
		{
		    try
		    {
				lock(this)
				{
					//Open the database
		            using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
					{			
						DBConnect.Open();
					
					    try
					    {
				            SQLiteCommand command = DBConnect.CreateCommand();

				            command.CommandText = "Create Table " + tableName + "(";
				            // Every table gets this ID column first, which is why each column from
				            // columnsInfo is preceded by a comma.
				            command.CommandText += " ID integer PRIMARY KEY AUTOINCREMENT ";
				
				            for (int i = 0; i < columnsInfo.Length; i++)
				            {
				                command.CommandText += ", ";
				                command.CommandText += columnsInfo[i].Name + " " + columnsInfo[i].Type;
				                if (columnsInfo[i].IsPrimary)
				                    command.CommandText += " PRIMARY KEY";
				
				                // AUTOINCREMENT is added only for a column named exactly NID; the
				                // comparison is case-sensitive.
				                if (0 == columnsInfo[i].Name.CompareTo("NID"))
				                    command.CommandText += " AUTOINCREMENT";
				
				                if (columnsInfo[i].IsUnique)
				                    command.CommandText += " UNIQUE";
				            }
				
				            // Foreign keys go in a second pass because SQLite requires table
				            // constraints to follow all column definitions. Each one cascades
				            // deletes from the referenced row.
				            for (int i = 0; i < columnsInfo.Length; i++)
				            {
				                if (columnsInfo[i].IsForiegKey)
				                    command.CommandText += ", FOREIGN KEY (" + columnsInfo[i].Name + ") REFERENCES " + columnsInfo[i].ReferenceTable
				                                            + "(" + columnsInfo[i].ReferenceKey + ") On Delete Cascade";
				            }
				            command.CommandText += ")"; 
				            command.ExecuteNonQuery();	
				        }
				        catch (System.Exception e)
				        {
				            Win32.OutputDebugString("DBManager Exception -  CreateTable(String tableName, DBSchema.ColumnInfo[] columnsInfo): " + e.ToString());
				        }
						finally
				        {					
							DBConnect.Close();						
						}
					}
		        	return;
				}
    		}
		    catch (System.Exception e)
		    {
		        Win32.OutputDebugString("DBManager Exception -  CreateTable(String tableName, DBSchema.ColumnInfo[] columnsInfo): " + e.ToString());
		    }
		}
		
	
		// Primary Command ==============================================================================
		public void DeleteTable(string tableName)
		{
			// Takes no lock. Open is outside the inner try, so a failure to open reaches the
			// caller, and only a failing DROP is logged.
			using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
		    {			
				DBConnect.Open();
			
			    try
			    {
		            SQLiteCommand command = DBConnect.CreateCommand();
		            command.CommandText = "Drop Table " + tableName;
		            command.ExecuteNonQuery();
		        }
		        catch (System.Exception e)
		        {
		            Win32.OutputDebugString("DBManager Exception -  DeleteTable(String tableName): " + e.ToString());
		        }
				finally
		        {					
					DBConnect.Close();						
				}
			}
		}

		/// <summary>
		/// Changes the static string used by connections created after this call; connections
		/// already open keep the string they were opened with.
		/// </summary>
		public void SetConnectionURL(string connectionURL)
		{
			DBConnectionURL = connectionURL;
		}

		/// <summary>
		/// Runs one statement and logs any statement error without rethrowing. Open sits outside
		/// the try, so only a failure to open reaches a caller's own catch.
		/// </summary>
		public void ExecuteQuery(string txtQuery)
		{
			using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
		    {			
				DBConnect.Open();
			
			    try
			    {
		            SQLiteCommand command = DBConnect.CreateCommand();
					command.CommandText = txtQuery;
					command.ExecuteNonQuery();

		        }
				catch (System.Exception e)
		        {
		            Win32.OutputDebugString("DBManager Exception -  ExecuteQuery(String tableName): " + e.ToString());
		        }
				finally
		        {					
					DBConnect.Close();						
				}
			}
		}

		/// <summary>
		/// Same as the public overload but binds one named parameter, so the value never enters the
		/// SQL text.
		/// </summary>
		private void ExecuteQuery(string txtQuery, string parameterName, object parameterValue)
		{
			using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
		    {			
				DBConnect.Open();
			
			    try
			    {
		            SQLiteCommand command = DBConnect.CreateCommand();
					command.CommandText = txtQuery;
					command.Parameters.AddWithValue(parameterName, parameterValue);
					command.ExecuteNonQuery();
		        }
				catch (System.Exception e)
		        {
		            Win32.OutputDebugString("DBManager Exception -  ExecuteQuery(String tableName): " + e.ToString());
		        }
				finally
		        {					
					DBConnect.Close();						
				}
			}
		}
		//===================================================================================
		
		public bool CheckExistDMSByUUID(string UUID)
		{
			// Returns true when at least one DMSListTable row has the UUID. A query failure leaves
			// devices empty, which reads as false.
			try
			{
				string tableName = DBSchema.DMSListTable;

				DataTable devices = new DataTable();
				DataSet ds = new DataSet();

				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{									
					DBConnect.Open();
					
					try 
					{
						SQLiteCommand command = DBConnect.CreateCommand();
	    				string commandString = "select UUID from " + tableName + " where UUID = @UUID";

						SQLiteDataAdapter aptr = new SQLiteDataAdapter(commandString, DBConnect);
						aptr.SelectCommand.Parameters.AddWithValue("@UUID", UUID);
						ds.Reset();
						aptr.Fill(ds, tableName);
						devices = ds.Tables[0];
	    			}
	    			catch (System.Exception e)
	    			{
						Win32.OutputDebugString("DBManager Exception -  CheckExistDMSByUUID(): " + e.ToString());
	    			}
					finally
					{					
					    DBConnect.Close();						
					}
				}

				if (devices.Rows.Count > 0)
				{
					return true;
				}			
				return false;
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
				return false;
			}
		}
		
		/// <summary>
		/// Looks only at the first matching row and compares the text of its column with "true"
		/// exactly. A stored "True", 1 or no row at all gives false.
		/// </summary>
		public bool CheckIsAddToLibraryByUUID(string UUID)
		{
			try
			{
				string tableName = DBSchema.DMSListTable;

				DataTable devices = new DataTable();
				DataSet ds = new DataSet();

				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{			
					DBConnect.Open();
					
					try 
					{
						SQLiteCommand command = DBConnect.CreateCommand();
	    				string commandString = "select IsAddToLibraryDMS from " + tableName + " where UUID = @UUID";

						SQLiteDataAdapter aptr = new SQLiteDataAdapter(commandString, DBConnect);
						aptr.SelectCommand.Parameters.AddWithValue("@UUID", UUID);
						ds.Reset();
						aptr.Fill(ds, tableName);
						devices = ds.Tables[0];
	    			}
	    			catch (System.Exception e)
	    			{
						Win32.OutputDebugString("DBManager Exception -  CheckIsAddToLibraryByUUID(): " + e.ToString());
	    			}
					finally
					{					
					    DBConnect.Close();						
					}
				}

				if (devices.Rows.Count > 0)
				{
					DataRow dr = devices.Rows[0];
					string val = dr[0].ToString();
					if(val.Equals("true"))
						return true;
				}			
				return false;
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
				return false;
			}
		}

			
		/// <summary>
		/// Has no catch, so statement errors reach InsertDMSRecord, which turns them into false;
		/// the using block still disposes the connection.
		/// </summary>
		private void ExecuteQueryOrThrow(string txtQuery)
		{
			using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
			{
				DBConnect.Open();
				SQLiteCommand command = DBConnect.CreateCommand();
				command.CommandText = txtQuery;
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Updates the DMSListTable row whose UUID equals DeviceUDN, or inserts one when none is
		/// found. IsExistAtTable answers false on its own errors, so a failed lookup leads to the
		/// insert path.
		/// </summary>
		public bool InsertDMSRecord(Database.Object.DMSDevice dmsDevice)
		{
			try
			{
				if(IsExistAtTable(DBSchema.DMSListTable, "UUID", dmsDevice.DeviceUDN))
				{
					//update
					string txtQuery = UpdateQueryRepository.getUpdateQueryText(DBSchema.DMSListTable, dmsDevice);
					ExecuteQueryOrThrow(txtQuery);
				}
				else
				{
					//insert
					string txtQuery = UpdateQueryRepository.getInsertQueryText(DBSchema.DMSListTable, dmsDevice);
					ExecuteQueryOrThrow(txtQuery);
				}
				return true;
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
				return false;
			}
		}		

		public void DeleteRecordByID(string tableName, int recordId)
		{
			try
			{
				// The id is an int and is placed straight into the text; the column matched is id.
				string txtQuery = "delete from  " + tableName + " where id =" + recordId;

				ExecuteQuery(txtQuery);
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}				

		public void UpdateRecordByID(string tableName, int recordId)
		{
			try
			{
				string txtQuery = "update  " + tableName + " set  folderPath =\"test\" where id =" + recordId ;
				ExecuteQuery(txtQuery);
			}
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}		
		
		
		/// <summary>
		/// An empty UUIDList returns null rather than an empty table, so callers must check for
		/// null. The query text is built by SelectQueryRepository from the object table for
		/// MediaType and the list.
		/// </summary>
		public DataTable LoadMainContentsByType(int MediaType, ArrayList UUIDList)
		{
			if(UUIDList.Count == 0)
				return null;
			string txtQuery = SelectQueryRepository.GetQueryStringForMainLibraryContents(GetObjectTableNameByType(MediaType), UUIDList);
			return LoadContentsWithQuery(txtQuery);
		}
		/// <summary>
		/// Runs the text from SelectQueryRepository through LoadContentsWithQuery, so its null and
		/// empty-table rules apply.
		/// </summary>
		public DataTable LoadOftenPlayedContents()
		{
			string txtQuery = SelectQueryRepository.GetQueryStringForOftenPlayedContents();			
			return LoadContentsWithQuery(txtQuery);
		}
		/// <summary>
		/// Same path as LoadOftenPlayedContents with a different query text.
		/// </summary>
		public DataTable LoadRecentlyPlayedContents()
		{
			string txtQuery = SelectQueryRepository.GetQueryStringForRecentlyPlayedContents();
			return LoadContentsWithQuery(txtQuery);
		}
		
		/// <summary>
		/// Fills the first table of a DataSet with the query result. A failure to open goes to the
		/// outer catch and returns null, while a failing query is logged and returns an empty
		/// DataTable. It stores the text in queryString for the error logs.
		/// </summary>
		private DataTable LoadContentsWithQuery(string CommandText)
		{
			try
			{
				DataTable devices = new DataTable();
				DataSet ds = new DataSet();
				
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					try 
					{
						SQLiteCommand command = DBConnect.CreateCommand();
	    				queryString = CommandText;

						SQLiteDataAdapter aptr = new SQLiteDataAdapter(CommandText, DBConnect);
						ds.Reset();
						aptr.Fill(ds);
						devices = ds.Tables[0];
					}
					catch (System.Exception e)
					{
						Win32.OutputDebugString("DBManager Exception -  LoadContentsWithQuery(): " + e.ToString());
					}
					finally
					{					
						DBConnect.Close();
					}
				}		
				return devices;
			}
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());		
				return null;
			}
		}	

	
		/// <summary>
		/// Deletes the UUID's rows from the resource table and then from the photo, music, video
		/// and document object tables, all in one transaction. Thumbnail rows are either deleted or
		/// passed through getThumbnailUpdateQuerybyUUID with 0. Any failing statement rolls back
		/// every earlier one and the method returns false.
		/// </summary>
		public bool DeleteAllRecordByUUID(string UUID, bool deleteThumbnail)
		{
			try
			{
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{										
					DBConnect.Open();
					
					using (DbTransaction trans = DBConnect.BeginTransaction())
					{
						try 
					    {
					        using (DbCommand command = DBConnect.CreateCommand())
					        {
					            command.CommandText = UpdateQueryRepository.getDeleteQueryByUUID(DBSchema.ResourceTable, UUID);
					            command.ExecuteNonQuery();
					
					            command.CommandText = UpdateQueryRepository.getDeleteQueryByUUID(DBSchema.MusicObjectTable, UUID);
					            command.ExecuteNonQuery();
					
					            command.CommandText = UpdateQueryRepository.getDeleteQueryByUUID(DBSchema.PhotoObjectTable, UUID);
					            command.ExecuteNonQuery();
					
					            command.CommandText = UpdateQueryRepository.getDeleteQueryByUUID(DBSchema.VideoObjectTable, UUID);
					            command.ExecuteNonQuery();
					
					            command.CommandText = UpdateQueryRepository.getDeleteQueryByUUID(DBSchema.DocumentObjectTable, UUID);
					            command.ExecuteNonQuery();
								
								// The document table has no thumbnail table, so only the photo,
								// music and video thumbnail tables are touched in either branch.
								if(deleteThumbnail)
								{
									command.CommandText = UpdateQueryRepository.getDeleteQueryByUUID(DBSchema.PhotoThumbnailImageTable, UUID);
					                command.ExecuteNonQuery();
					
					                command.CommandText = UpdateQueryRepository.getDeleteQueryByUUID(DBSchema.MusicThumbnailImageTable, UUID);
					                command.ExecuteNonQuery();
					
					                command.CommandText = UpdateQueryRepository.getDeleteQueryByUUID(DBSchema.VideoThumbnailImageTable, UUID);
					                command.ExecuteNonQuery();
								}
								else
								{
									// Uses the same call and value 0 as
									// UpdateThumbnailIAllInvalid, while UpdateThumbnailValid
									// passes 1.
									command.CommandText = UpdateQueryRepository.getThumbnailUpdateQuerybyUUID(DBSchema.PhotoThumbnailImageTable, UUID, 0);
					                command.ExecuteNonQuery();
					
									 command.CommandText = UpdateQueryRepository.getThumbnailUpdateQuerybyUUID(DBSchema.MusicThumbnailImageTable, UUID, 0);
					                command.ExecuteNonQuery();
					
					                command.CommandText = UpdateQueryRepository.getThumbnailUpdateQuerybyUUID(DBSchema.VideoThumbnailImageTable, UUID, 0);
					                command.ExecuteNonQuery();
								}

					        }
					    }
						catch (System.Exception e)
					    {					        
							Win32.LogException("ExecuteNonQuery", e.ToString());
							Win32.OutputDebugString("QueryString :" + queryString);
					        // Rolls back inside the using of the transaction; the return then
					        // leaves both using blocks, which dispose the transaction and the
					        // connection.
					        trans.Rollback();
							DBConnect.Close();
							return false;
					    }
					    
					    // Reached only when every statement above ran without error.
					    trans.Commit();
					}

					DBConnect.Close();						
				}

				return true;
			}
			catch (System.Exception e)
		    {
		        Win32.OutputDebugString("Exception:" + e.ToString());
				Win32.OutputDebugString("QueryString :" + queryString);
		        return false;
		    }
		}
	
		//============================================================================================
		public bool InsertObjectRecord(Database.Object.ItemObject itemObject)
		{
			try
			{
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{										
					DBConnect.Open();
					
					using (DbTransaction trans = DBConnect.BeginTransaction())
					{
						try 
					    {
					        using (DbCommand command = DBConnect.CreateCommand())
					        {
					            // Holding both locks means any other code that locks the same
					            // object or its resourceList waits until all of its rows are
					            // written.
					            lock(itemObject)
					            {
						            // insert meta
						            command.CommandText = UpdateQueryRepository.getUpsertQueryText(GetObjectTableNameByType(itemObject.Class), itemObject);
						            command.ExecuteNonQuery();
						
						            lock(itemObject.resourceList)
						            {
							            foreach (ItemResource item in itemObject.resourceList)
							            {
					                        command.CommandText = UpdateQueryRepository.getUpsertQueryText(DBSchema.ResourceTable, item);
					                        command.ExecuteNonQuery();
					                    }
						            }
					            }
					        }
					    }
						catch (System.Exception e)
					    {					        
							Win32.LogException("ExecuteNonQuery", e.ToString());
							Win32.OutputDebugString("QueryString :" + queryString);
					        trans.Rollback();
							DBConnect.Close();
							return false;
					    }
					    
					    trans.Commit();
					}

					DBConnect.Close();						
				}

				return true;
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
				Win32.OutputDebugString("QueryString :" + queryString);
				return false;
			}
		}

		public bool FastInsertObjectList(Database.Object.ItemObjectList itemObjectList)
		{
			// The loop runs over this copy, so adding to or removing from the caller's list during
			// the writes does not change what is iterated; the items themselves are shared.
			ItemObjectList newList = new ItemObjectList(); 
			newList.AddRange(itemObjectList);
			
			// insert meta
			try
			{
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					using (DbTransaction trans = DBConnect.BeginTransaction())
					{
						try 
					    {
					        using (DbCommand command = DBConnect.CreateCommand())
					        {
					            lock(newList)
					            {
						            foreach (ItemObject objItem in newList)
					                {
		                                command.CommandText = UpdateQueryRepository.getUpsertQueryText(GetObjectTableNameByType(objItem.Class), objItem);
										// Set before each statement so the failure log shows the
										// statement that was being run.
										queryString = command.CommandText;
					                    command.ExecuteNonQuery();
										
										lock(objItem.resourceList)
							            {
								            foreach (ItemResource resItem in objItem.resourceList)
								            {
						                        command.CommandText = UpdateQueryRepository.getUpsertQueryText(DBSchema.ResourceTable, resItem);
												queryString = command.CommandText;
						                        command.ExecuteNonQuery();
						                    }
							            }
					                }
					            }
					        }
					    }
						catch (System.Exception e)
					    {		    				        
							Win32.LogException("ExecuteNonQuery", e.ToString());
							Win32.OutputDebugString("QueryString :" + queryString);
					        trans.Rollback();
							DBConnect.Close();
							return false;
					    }
					    
					    trans.Commit();
					}

					DBConnect.Close();						
				}

				return true;
			}	
			catch(System.Exception e)
			{
				Win32.LogException("FastInsert", e.ToString());
				Win32.OutputDebugString("QueryString :" + queryString);
				return false;
			}
		}		
	
		/// <summary>
		/// ObjectID is bound as a parameter; only the table name goes into the text. Statement
		/// errors are logged inside ExecuteQuery.
		/// </summary>
		public void DeleteRecordByObjectID(string tableName, string ObjectID)
		{
			try
			{
				string txtQuery = "delete from  " + tableName + " where ObjectID = @ObjectID";

				ExecuteQuery(txtQuery, "@ObjectID", ObjectID);
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}
		
		
		/// <summary>
		/// Builds the insert text for the given table through getInsertQueryText and runs it
		/// through ExecuteQuery, which swallows statement errors.
		/// </summary>
		public void InsertRecord(string tableName, Database.Object.ItemResource itemResource)
		{
			try
			{
				string txtQuery = UpdateQueryRepository.getInsertQueryText(tableName, itemResource);
				ExecuteQuery(txtQuery);
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}		

		/// <summary>
		/// Upserts each resource in itemResourceList into the resource table in one transaction. A
		/// failing statement rolls back all of them, and since nothing is returned, the caller
		/// cannot tell success from failure.
		/// </summary>
		public void FastInsertMany(int mediaType, string DmsUUID, string ObjectID, Database.Object.ItemResourceList itemResourceList)
		{
			try
			{
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					using (DbTransaction trans = DBConnect.BeginTransaction())
					{
					    try
					    {
					        using (DbCommand command = DBConnect.CreateCommand())
					        {
					            foreach (ItemResource item in itemResourceList)
					            {
                                    command.CommandText = UpdateQueryRepository.getUpsertQueryText(DBSchema.ResourceTable, item);
					                command.ExecuteNonQuery();
					            }
					        }
					    }
						catch (System.Exception e)
					    {
							Win32.LogException("ExecuteNonQuery", e.ToString());
							Win32.OutputDebugString("QueryString :" + queryString);
					        trans.Rollback();
							DBConnect.Close();
							return;
					    }
					    
					    trans.Commit();
					}

					DBConnect.Close();						
				}
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}		
		
		public void DeleteRecordByContentUri(string tableName, string ContentUri)
		{
			try
			{
				// Removes every row of the table whose ContentUri matches; the value is bound as a
				// parameter.
				string txtQuery = "delete from  " + tableName + " where ContentUri = @ContentUri";

				ExecuteQuery(txtQuery, "@ContentUri", ContentUri);
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}		
		// AdditionalInfo		
		public void UpdateAdditionalInfo(int mediaType, Database.Object.AdditionalInfo additionalInfo)
		{
			try
			{
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					using (DbTransaction trans = DBConnect.BeginTransaction())
					{
					    try
					    {
					        using (DbCommand command = DBConnect.CreateCommand())
					        {						
								// The existence check runs on this same connection while the
								// transaction is open and matches on ObjectID alone. When no row
								// is found nothing runs and the empty transaction is committed.
								if(IsExistAtObjectTable(DBConnect, mediaType, additionalInfo.UUID, additionalInfo.ObjectID))
						        {
						            command.CommandText = UpdateQueryRepository.getUpdateQueryText(GetObjectTableNameByType(mediaType), additionalInfo);
						            command.ExecuteNonQuery();
						        }
					        }
					    }
						catch (System.Exception e)
					    {
							Win32.LogException("ExecuteNonQuery", e.ToString());
							Win32.OutputDebugString("QueryString :" + queryString);
					        trans.Rollback();
							DBConnect.Close();
							return;
					    }
					    
					    trans.Commit();
					}

					DBConnect.Close();						
				}
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}		

		public void DeleteAdditionalInfoByContentUri(string tableName, string ContentUri)
		{
			try
			{
				// Same statement as DeleteRecordByContentUri; the caller picks the table.
				string txtQuery = "delete from  " + tableName + " where ContentUri = @ContentUri";

				ExecuteQuery(txtQuery, "@ContentUri", ContentUri);
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}		
		
		// private
		private DateTime ConvertStringToDateTime(string dateTimeString)
		{	
			int indexOfSpace = dateTimeString.IndexOf(' ');
			if (indexOfSpace < 0)
				indexOfSpace = dateTimeString.Length;		

			// just to avoid crash
			try
			{
				return DateTime.Parse(dateTimeString.Substring(0, indexOfSpace));
			}
			catch (System.Exception e)
		    {
		        Win32.OutputDebugString("ConvertStringToDateTime: " + e.ToString());
		    }

			return DateTime.Today;
		}

		/// <summary>
		/// True when the object table for the type has a row with this ObjectID; UUID takes no part
		/// in the lookup.
		/// </summary>
		private bool IsExistAtObjectTable(SQLiteConnection dbConnect, int type, string UUID, string ObjectID)
		{
			if(!IsExistAtTable(dbConnect, GetObjectTableNameByType(type), "ObjectID", ObjectID))
				return false;
			return true;
		}

		/// <summary>
		/// Both lookups must succeed, but they are independent: the ContentUri match in the
		/// resource table is not tied to the ObjectID found in the object table.
		/// </summary>
		private bool IsExistAtResourceTable(SQLiteConnection dbConnect, int type, string UUID, string ObjectID, string ContentUri)
		{
			if(!IsExistAtTable(dbConnect, GetObjectTableNameByType(type), "ObjectID", ObjectID))
				return false;

			if(!IsExistAtTable(dbConnect, DBSchema.ResourceTable, "ContentUri", ContentUri))
				return false;

			return true;
		}

		/// <summary>
		/// Runs on the caller's connection and leaves it open, so it can be used inside a caller's
		/// transaction. A failing query is logged and reads as false.
		/// </summary>
		private bool IsExistAtTable(SQLiteConnection dbConnect, string tableName, string propertyName, string propertyValue)
		{
			try
			{
				DataTable devices = new DataTable();
				DataSet ds = new DataSet();

				try
				{
					SQLiteCommand command = dbConnect.CreateCommand();
	    			// Table and column names are placed into the text and only the value is bound,
	    			// so both names must be real identifiers.
	    			string commandString = "select * from  " + tableName + " where " + propertyName + " = @value";
								
					SQLiteDataAdapter aptr = new SQLiteDataAdapter(commandString, dbConnect);
					aptr.SelectCommand.Parameters.AddWithValue("@value", propertyValue);
					ds.Reset();
					aptr.Fill(ds, tableName);
					devices = ds.Tables[0];
				}
				catch (System.Exception e)
				{
					Win32.OutputDebugString("Exception:" + e.ToString());
				}
	
				if (devices.Rows.Count > 0)
					return true;	
				return false;
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
				return false;
			}
		}

		// private
		private bool IsExistAtTable(string tableName, string propertyName, string propertyValue)
		{
			try
			{
				DataTable devices = new DataTable();
				DataSet ds = new DataSet();

				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{
					DBConnect.Open();
					
					try
					{
						SQLiteCommand command = DBConnect.CreateCommand();
	    				string commandString = "select * from  " + tableName + " where " + propertyName + " = @value";

						SQLiteDataAdapter aptr = new SQLiteDataAdapter(commandString, DBConnect);
						aptr.SelectCommand.Parameters.AddWithValue("@value", propertyValue);
						ds.Reset();
						aptr.Fill(ds, tableName);
						devices = ds.Tables[0];
					}
					catch (System.Exception e)
					{
						Win32.OutputDebugString("Exception:" + e.ToString());
					}
					finally
					{					
						DBConnect.Close();						
					}
				}
				if (devices.Rows.Count > 0)
				{
					return true;	
				}
				return false;	
	
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
				return false;
			}
		}
	
		/// <summary>
		/// True when the object table for the type has a row with this exact title and size. Title
		/// is bound, while size is written into the text as a number: 1024 gives "Size = 1024".
		/// </summary>
		private bool CheckDuplicatedContents(int type, string title, long size)
		{
			try
			{
				string tableName = GetObjectTableNameByType(type);

				DataTable devices = new DataTable();
				DataSet ds = new DataSet();

				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					try
					{
						SQLiteCommand command = DBConnect.CreateCommand();
	    				string commandString = "select * from  " + tableName + " where Title = @title and  Size = " + size;
        				
						SQLiteDataAdapter aptr = new SQLiteDataAdapter(commandString, DBConnect);
						aptr.SelectCommand.Parameters.AddWithValue("@title", title);
						ds.Reset();
						aptr.Fill(ds, tableName);
						devices = ds.Tables[0];
					}
					catch (System.Exception e)
					{
						Win32.OutputDebugString("Exception:" + e.ToString());
					}
					finally
					{					
						DBConnect.Close();						
					}
				}
					
				if (devices.Rows.Count > 0)
				{
					return true;	
				}
				return false;
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
				return false;
			}
		}

	    /// <summary>
	    /// IMAGE, VIDEO, MUSIC and TEXT map to the photo, video, music and document object tables.
	    /// Any other value gives an empty string, and a statement built with it fails inside the
	    /// calling method's error handling.
	    /// </summary>
	    public string GetObjectTableNameByType(int mediaType)
		{
			string table = "";
			switch (mediaType)
			{
				case (int)(MediaType.IMAGE):
	    			table = DBSchema.PhotoObjectTable;
					break;
				case (int)(MediaType.VIDEO):
	    			table = DBSchema.VideoObjectTable;
					break;
				case (int)(MediaType.MUSIC):
	    			table = DBSchema.MusicObjectTable;
					break;
				case (int)(MediaType.TEXT):
	    			table = DBSchema.DocumentObjectTable;
					break;
			}

			return table;
		}

	    /// <summary>
	    /// Only IMAGE, VIDEO and MUSIC have thumbnail tables; TEXT and any other value give an
	    /// empty string.
	    /// </summary>
	    public string GetThumbnailImageTableNameByType(int mediaType)
		{
			string table = "";
			switch (mediaType)
			{
				case (int)(MediaType.IMAGE):
	    			table = DBSchema.PhotoThumbnailImageTable;
					break;
				case (int)(MediaType.VIDEO):
	    			table = DBSchema.VideoThumbnailImageTable;
					break;
				case (int)(MediaType.MUSIC):
	    			table = DBSchema.MusicThumbnailImageTable;
					break;
			}

			return table;
		}

		//thumbnail		
		public byte[] LoadThumbnailItem(int mediaType, string thumbnailURI, string UUID)
		{
			try
			{
				string tableName = GetThumbnailImageTableNameByType(mediaType);
				DataTable devices = new DataTable();
				DataSet ds = new DataSet();
				
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					try 
					{
						SQLiteCommand command = DBConnect.CreateCommand();
	    				string commandString = "select ThumbnailImage from " + tableName + " where ThumbnailURI = @thumbnailURI and UUID = @UUID";
	    				
						SQLiteDataAdapter aptr = new SQLiteDataAdapter(commandString, DBConnect);
						aptr.SelectCommand.Parameters.AddWithValue("@thumbnailURI", thumbnailURI);
						aptr.SelectCommand.Parameters.AddWithValue("@UUID", UUID);
						ds.Reset();
						aptr.Fill(ds, tableName);
						devices = ds.Tables[0];
					}
					catch (System.Exception e)
					{
						Win32.OutputDebugString("Exception:" + e.ToString());
					}
					finally
					{					
						DBConnect.Close();						
					}
				}
				if (devices.Rows.Count > 0)
				{
					DataRow dr = devices.Rows[0];
					// A NULL blob comes back as DBNull, the cast throws, and the outer catch
					// returns null.
					byte[] thumbnail = (byte[])dr[0];
					return thumbnail;
				}			
				return null;
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());		
				return null;
			}
		}

		/// <summary>
		/// Returns a list of title and ThumbnailURI pairs in row order for the UUID. With no rows
		/// it returns null rather than an empty list.
		/// </summary>
		public ItemThumbnailKeyList LoadThumbnailItemURI(string tableName, string UUID)
		{
			try
			{
				DataTable devices = new DataTable();
				DataSet ds = new DataSet();
				
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					try 
					{
						SQLiteCommand command = DBConnect.CreateCommand();
	    				string commandString = "select Title, ThumbnailURI from " + tableName + " where UUID = @UUID";
	    				
						SQLiteDataAdapter aptr = new SQLiteDataAdapter(commandString, DBConnect);
						aptr.SelectCommand.Parameters.AddWithValue("@UUID", UUID);
						ds.Reset();
						aptr.Fill(ds, tableName);
						devices = ds.Tables[0];
					}
					catch (System.Exception e)
					{
						Win32.OutputDebugString("Exception:" + e.ToString());
					}
					finally
					{					
						DBConnect.Close();						
					}
				}
				if (devices.Rows.Count > 0)
				{
					ItemThumbnailKeyList retList = new ItemThumbnailKeyList();
					
					for(int i=0;i<devices.Rows.Count;i++)
					{
						DataRow dr = devices.Rows[i];
					
						ItemThumbnailKey thumbnailKey = new ItemThumbnailKey(dr[0].ToString(), dr[1].ToString());
						retList.Add(thumbnailKey);
					}
					
					return retList;
				}			
				return null;
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());		
				return null;
			}
		}

		public void InsertThumbnail(int mediaType, Database.Object.ItemThumbnail itemThumbnail)
		{
			try
			{				
				string tableName = GetThumbnailImageTableNameByType(mediaType);
				// Inserts nothing when a row with the same URI and UUID already exists, so this
				// method adds at most one row per pair. The check runs on its own connection.
				if(CheckThumbnailItem(mediaType, itemThumbnail.ThumbnailURI, itemThumbnail.UUID))
					return;
				
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					try
					{
						SQLiteCommand command = DBConnect.CreateCommand();
		                // Size and Valid are written into the text through their string forms,
		                // while the image, title, URI and UUID are bound as parameters.
		                command.CommandText = @"INSERT INTO " + tableName + 
						" (ThumbnailImage, Title, ThumbnailURI, UUID, Size, Valid) VALUES (@thumbnail, @title, @thumbnailURI, @UUID," + itemThumbnail.Size + "," + itemThumbnail.Valid + ")";
		                
						// The image is bound with DbType.Binary so it is stored as a blob.
						command.Parameters.Add("@thumbnail", DbType.Binary).Value = itemThumbnail.ThumbnailImage;
						command.Parameters.AddWithValue("@title", itemThumbnail.Title);
						command.Parameters.AddWithValue("@thumbnailURI", itemThumbnail.ThumbnailURI);
						command.Parameters.AddWithValue("@UUID", itemThumbnail.UUID);
		                command.ExecuteNonQuery();
		            }
					catch (System.Exception e)
					{
						Win32.OutputDebugString("Exception:" + e.ToString());
					}
					finally
					{					
						DBConnect.Close();						
					}
				}
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}
		
		/// <summary>
		/// Passes only the URI and the value 1 to getThumbnailUpdateQuerybyURI, with no UUID,
		/// inside one transaction.
		/// </summary>
		public void UpdateThumbnailValid(int mediaType, string thumbnailURI)
		{
			try
			{
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					using (DbTransaction trans = DBConnect.BeginTransaction())
					{
					    try
					    {
					        using (DbCommand command = DBConnect.CreateCommand())
					        {						
				                command.CommandText = UpdateQueryRepository.getThumbnailUpdateQuerybyURI(GetThumbnailImageTableNameByType(mediaType), thumbnailURI, 1);
				                command.ExecuteNonQuery();
					        }
					    }
						catch (System.Exception e)
					    {
							Win32.LogException("ExecuteNonQuery", e.ToString());
							Win32.OutputDebugString("QueryString :" + queryString);
					        trans.Rollback();
							DBConnect.Close();
							return;
					    }
					    
					    trans.Commit();
					}

					DBConnect.Close();						
				}
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}

		/// <summary>
		/// Picks each item's thumbnail table from item.Class and applies the same update with 1 for
		/// its ThumbnailURI. All items share one transaction, so one failure rolls back the whole
		/// list.
		/// </summary>
		public void UpdateThumbnailIAllValid(ItemObjectList itemObjList)
		{
			try
			{
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					using (DbTransaction trans = DBConnect.BeginTransaction())
					{
					    try
					    {
					        using (DbCommand command = DBConnect.CreateCommand())
					        {						
								foreach(ItemObject item in itemObjList)
				                {
					                command.CommandText = UpdateQueryRepository.getThumbnailUpdateQuerybyURI(GetThumbnailImageTableNameByType(item.Class), item.ThumbnailURI, 1);
					                command.ExecuteNonQuery();
				                }
					        }
					    }
						catch (System.Exception e)
					    {
							Win32.LogException("ExecuteNonQuery", e.ToString());
							Win32.OutputDebugString("QueryString :" + queryString);
					        trans.Rollback();
							DBConnect.Close();
							return;
					    }
					    
					    trans.Commit();
					}

					DBConnect.Close();						
				}
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}		

		/// <summary>
		/// Applies getThumbnailUpdateQuerybyUUID with 0 to the one thumbnail table for mediaType.
		/// </summary>
		public void UpdateThumbnailIAllInvalid(int mediaType, string UUID)
		{
			try
			{
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					using (DbTransaction trans = DBConnect.BeginTransaction())
					{
					    try
					    {
					        using (DbCommand command = DBConnect.CreateCommand())
					        {						
				                command.CommandText = UpdateQueryRepository.getThumbnailUpdateQuerybyUUID(GetThumbnailImageTableNameByType(mediaType), UUID, 0);
				                command.ExecuteNonQuery();
					        }
					    }
						catch (System.Exception e)
					    {
							Win32.LogException("ExecuteNonQuery", e.ToString());
							Win32.OutputDebugString("QueryString :" + queryString);
					        trans.Rollback();
							DBConnect.Close();
							return;
					    }
					    
					    trans.Commit();
					}

					DBConnect.Close();						
				}
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
			}
		}
		
		/// <summary>
		/// Runs getThumbnailDeleteQueryByUUID with 0 on the photo, music and video thumbnail tables
		/// in one transaction; a failure in any table undoes the others.
		/// </summary>
		public void DeleteAllInvalidThumbnail(string UUID)
		{						
			try
			{
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					using (DbTransaction trans = DBConnect.BeginTransaction())
					{
					    try
					    {
					        using (DbCommand command = DBConnect.CreateCommand())
					        {						
								command.CommandText = UpdateQueryRepository.getThumbnailDeleteQueryByUUID(DBSchema.PhotoThumbnailImageTable, UUID, 0);
					            command.ExecuteNonQuery();
					
					            command.CommandText = UpdateQueryRepository.getThumbnailDeleteQueryByUUID(DBSchema.MusicThumbnailImageTable, UUID, 0);
					            command.ExecuteNonQuery();
					
					            command.CommandText = UpdateQueryRepository.getThumbnailDeleteQueryByUUID(DBSchema.VideoThumbnailImageTable, UUID, 0);
					            command.ExecuteNonQuery();
					        }
					    }
						catch (System.Exception e)
					    {
							Win32.LogException("ExecuteNonQuery", e.ToString());
							Win32.OutputDebugString("QueryString :" + queryString);
					        trans.Rollback();
							DBConnect.Close();
							return;
					    }
					    
					    trans.Commit();
					}

					DBConnect.Close();						
				}
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());
				Win32.OutputDebugString("QueryString :" + queryString);
			}
		}

		/// <summary>
		/// Counts the rows that match both URI and UUID. If the query fails the count stays 0 and
		/// the answer is false, so InsertThumbnail then goes on to insert.
		/// </summary>
		public bool CheckThumbnailItem(int mediaType, string thumbnailURI, string UUID)
		{
			try
			{
				string tableName = GetThumbnailImageTableNameByType(mediaType);

				long columnCount = 0;
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{					
					DBConnect.Open();
					
					try
					{
						SQLiteCommand command = DBConnect.CreateCommand();
	    				command.CommandText = "select count(ThumbnailURI) from " + tableName + " where ThumbnailURI = @thumbnailURI and UUID = @UUID";
						command.Parameters.AddWithValue("@thumbnailURI", thumbnailURI);
						command.Parameters.AddWithValue("@UUID", UUID);
	
						// SQLite returns integers as Int64, which is why the result is cast to
						// long.
						columnCount = (long)command.ExecuteScalar();
					}
					catch (System.Exception e)
					{
						Win32.OutputDebugString("Exception:" + e.ToString());
					}
					finally
					{					
						DBConnect.Close();						
					}
				}
				if (columnCount > 0)
				{
					return true;	
				}
				return false;
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());		
				return false;
			}
		}

		/// <summary>
		/// The thumbnail table name only labels the DataSet table; the query itself depends only on
		/// UUID and ObjectID. A query failure gives an empty table and a failure to open gives
		/// null.
		/// </summary>
		public DataTable GetResourceList(int MediaType, string UUID, string ObjectID)
		{
			try
			{
				string tableName = GetThumbnailImageTableNameByType(MediaType);
				DataTable devices = new DataTable();
				DataSet ds = new DataSet();
				
				using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
				{
					DBConnect.Open();
					
					try
					{
						SQLiteCommand command = DBConnect.CreateCommand();
	    				string commandString = SelectQueryRepository.GetQueryStringForResouceList(UUID, ObjectID);
						
						SQLiteDataAdapter aptr = new SQLiteDataAdapter(commandString, DBConnect);
						ds.Reset();
						aptr.Fill(ds, tableName);
						devices = ds.Tables[0];
					}
					catch (System.Exception e)
					{
						Win32.OutputDebugString("Exception:" + e.ToString());
					}
					finally
					{					
						DBConnect.Close();						
					}
				}
				return devices;
			}	
			catch(System.Exception e)
			{
				Win32.OutputDebugString("Exception:" + e.ToString());		
				return null;
			}
		}

	  	/// <summary>
	  	/// Runs one command on a fresh connection and, if it does not throw, records it so
	  	/// OnConnectionChanged runs it again on every later connection. Any value that runs without
	  	/// error is recorded, so Vacuum passed here also runs on each later open, and Begin or
	  	/// Commit are recorded even though they run nothing.
	  	/// </summary>
	  	public void ExecutePRAGMACommand(DBManager._dbCommandEnum dbCommandEnum)
		{
	    	try
			{
				lock(this)
				{
					//Open the database
		            using (SQLiteConnection DBConnect = new SQLiteConnection(DBConnectionURL))
					{			
						DBConnect.Open();
					
						try
						{
				        	// Opening this connection has already replayed the earlier recorded
				        	// commands, so the new one runs after them and wins over an opposite
				        	// setting.
				        	ExecuteDBCommand(DBConnect, dbCommandEnum);		
							lock (_pragmaCommands)
							{
								// Set again, it moves to the end, so it still overrides an earlier opposite setting.
								_pragmaCommands.Remove(dbCommandEnum);
								// Each value sits in the list at most once. Example: FULL, then
								// OFF, then FULL again gives [OFF, FULL], so replay ends on FULL.
								_pragmaCommands.Add(dbCommandEnum);
							}
				        }
				        catch (System.Exception e)
				        {
				            Win32.OutputDebugString("Exception:" + e.ToString());
				        }
						finally
				        {					
							DBConnect.Close();						
						}
					}
		        }
		    }
			catch (System.Exception e)
		    {
		        Win32.OutputDebugString("Exception: " + e.ToString());
		    }
		}

	
		/// <summary>
		/// Has no catch, so a failing statement reaches the caller; in ExecutePRAGMACommand that
		/// keeps the command out of the recorded list.
		/// </summary>
		public void ExecuteDBCommand(SQLiteConnection _dbConnect, DBManager._dbCommandEnum dbCommandEnum)
		{
			SQLiteCommand command = _dbConnect.CreateCommand();
		    switch(dbCommandEnum)
		    {
		        case DBManager._dbCommandEnum.Vacuum:
		            command.CommandText = "VACUUM;";
		            break;
		
		        case DBManager._dbCommandEnum.CountChangesOn:
		            command.CommandText = "PRAGMA count_changes=ON;";
		            break;
		
		        case DBManager._dbCommandEnum.CountChangesOff:
		            command.CommandText = "PRAGMA count_changes=OFF;";
		            break;
		
		        case DBManager._dbCommandEnum.SynchronousFULL:
		            command.CommandText = "PRAGMA synchronous=FULL;";
		            break;
		
		        case DBManager._dbCommandEnum.SynchronousNORMAL:
		            command.CommandText = "PRAGMA synchronous=NORMAL;";
		            break;
		
		        case DBManager._dbCommandEnum.SynchronousOff:
		            command.CommandText = "PRAGMA synchronous=OFF;";
		            break;
		            
		        case DBManager._dbCommandEnum.NormalLockMode:
		            command.CommandText = "PRAGMA locking_mode=NORMAL;";
		            break;
		            
		        case DBManager._dbCommandEnum.ExclusiveLockMode:
		            command.CommandText = "PRAGMA locking_mode=EXCLUSIVE;";
		            break;

		        case DBManager._dbCommandEnum.DBCMD_PRAGMA_CACHE_SIZE_SET:
		            // A positive cache_size counts pages, so this asks for 10000 pages.
		            command.CommandText = "PRAGMA cache_size=10000;";
		            break;

		        case DBManager._dbCommandEnum.DBCMD_PRAGMA_TEMP_STORE_MEMORY:
		            command.CommandText = "PRAGMA temp_store=MEMORY;";
		            break;
		
		        // Values without a case, Begin and Commit among them, leave without running a
		        // statement.
		        default :
		            return;
		    }
		
		    // In any event, execute the command.
		    command.ExecuteNonQuery();
		}
		
    }
}
