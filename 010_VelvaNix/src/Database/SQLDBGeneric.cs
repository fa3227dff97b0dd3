/*
 * Provides the application's SQLite data access layer over a single connection per instance. The
 * connection is opened and its tables created in the constructor, and it is closed when a
 * ShutDownMessage arrives. Queries, saves and deletes of the model types run under a lock object
 * shared by all instances. The blob tables use a header/child layout: a header row has ReferenceId
 * 0, and each child row's ReferenceId holds its header's ID. The repair, export and import
 * routines move that layout between tables or between files, rewriting the links whenever IDs
 * change.
 */
using ClientModels.Models;
using ClientModels.Models.Measurement;
using DadexModels.Model;


using CommandCommunication.SelectedControl;

using DatabaseClasses;

using static DatabaseClasses.BlobContainer;

using GalaSoft.MvvmLight.Messaging;

using SELROVIA.Modbus.Models;
using MqttCommunication;
using MqttCommunication.Subscription;
using SELROVIA.Tools;

using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;

using VelvaNix.Properties;

using SQLite;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace VelvaNix.Database
{
    public class SQLDBGeneric
    {
        #region Properties

        /// <summary>
        /// The database folder lies below this path. Setting a new value also writes it to the user
        /// settings and saves them, and equal values are ignored. The connection that is already
        /// open is not moved, and only later calls to GetDatabasePath and InitDatabase see the new
        /// value.
        /// </summary>
        public static string ServerDatabasePath
        { get => _serverDatabasePath;
          set
            {
                if(_serverDatabasePath != value)
                {
                    _serverDatabasePath = value;
                    Settings.Default.DatabasePath = _serverDatabasePath;
                    Settings.Default.Save();
                }
            }
        }

        #endregion Properties

        #region Construction

        public SQLDBGeneric()
        {
            // The handler closes this instance's connection, so no query may run on this instance
            // after shutdown.
            Messenger.Default.Register<ShutDownMessage>(this, (msg) =>
            {
                CloseDatabase();
            });

            // Runs after the registration, so the connection exists as soon as the constructor
            // returns.
            InitDatabase();
        }

        #endregion Construction

				
		public int DeleteLastMarker(string timeStampMeas, string marker)
		{
      string sql = "";
			// A marker of the kind this helper detects is matched on its Comment column. Any other
			// marker is matched on Counter. The same marker string is bound to whichever column is
			// chosen.
			if (MarkerHelper.IsFxxxDutotecMarker(marker))
            {
                sql = "DELETE FROM MarkerModel WHERE TimeStampMeas=? AND Comment =?";
            }
            else
            {
                sql = "DELETE FROM MarkerModel WHERE TimeStampMeas=? AND Counter=?";
            }
            // Execute returns the number of rows deleted, so 0 means no marker matched.
            int ret = _database.Execute(sql, timeStampMeas, marker);
			if(ret>0)
				Logger.Logger.Log("[DB-DeleteLastMarker] Retval:" + ret);
            return ret;
		}		

		public IEnumerable<T> GetMarkersForMeasDate<T>(string timeStampMeas) 
			where T: MarkerModel, new()
		{
            string param = timeStampMeas;
			lock ( _locker )
			{
				// Markers belong to a measurement through the timestamp string alone, with no ID
				// link.
				return _database.Table<T>().Where(x => x.TimeStampMeas == param);
			}
		}


		public System.Collections.Generic.List<TableName> GetAllDatabaseTables()
        {
            // The name column is aliased to Archiv, the name the result rows are read under.
            String query = "SELECT name AS Archiv FROM sqlite_master WHERE type = 'table'";
            return _database.Query<TableName>(query);
        }

        public int ExecuteQuery(string sql)
		{
            // Runs the raw SQL outside the lock and returns the number of affected rows.
            return _database.Execute(sql);
		}

		/// <summary>
		/// Tries to delete an object in the database.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="id"></param>
		/// <returns>Returns the number of tables which were deleted. 0 on error.</returns>
		public int DeleteObject<T>(int id)
        {
            try
            {
                lock (_locker)
                {
					// Delete by primary key returns the rows removed, 0 if the ID does not exist.
					return _database.Delete<T>(id);
                }
            }
            catch (Exception)
            {
                Debug.WriteLine($"Error deleting entry for Database!");
            }

            return 0;
        }
		
		/// <summary>
		/// Tries to delete all DBBlobModel tables in the database which have the passed refID.
		/// </summary>
		/// <param name="refID"></param>
		/// <returns>Returns the number of tables which were deleted. 0 on error.</returns>
		public int DeleteBlobsWithRefID(int refID)
        {
            try
            {
                lock (_locker)
                {
                    // Removes every child row of one header, and the header row itself is kept.
                    return _database.Execute($@"DELETE FROM DBBlobModel WHERE ReferenceId=?", refID);
                }
            }
            catch (Exception)
            {
                Debug.WriteLine($"Error deleting entry for Database!");
            }

            return 0;
        }

        public IEnumerable<T> GetAllObjects<T>() where T : new()
        {
            lock (_locker)
            {
                return _database.Table<T>();
            }
        }

		public int DeleteAll<T>() 
		{
            lock (_locker)
            {
				return _database.DeleteAll<T>();
            }
		}


		public T GetObjectWithID<T>(int parameterID) where T : class, IDBObject, new()
        {
            lock (_locker)
            {
                try
                {
                    // Gives null both when no row has the ID and when the query throws, so callers
                    // cannot tell the two apart.
                    return _database.Table<T>().FirstOrDefault(x => x.ID == parameterID);
                }
                catch (Exception)
                {
					Logger.Logger.Log("Error getting Object with ID: " + parameterID);
                }

                return default;
            }
        }


        public IEnumerable<T> GetObjectsWithRefID<T>(int refID) where T : DBBlobModel, new()
        {
            lock (_locker)
            {
                return _database.Table<T>().Where(x => x.ReferenceId == refID);
            }
        }
		public IEnumerable<T> GetTableRefWithTypIDAndIdentifier<T>(int typID, int identifier) where T:SettingControlModel, new()
		{
			lock (_locker)
			{
				// The null-conditional returns null instead of a query once the connection has
				// been closed.
				return _database?.Table<T>().Where(x => (int)x.TypeId == typID && x.Identifier == identifier);
			}
		}
		
		
        public IEnumerable<T> GetObjectsWithTypID<T>(int typID) where T : DBBlobModel, new()
        {
            lock (_locker)
            {
                // The rows are loaded first because the sort key comes from each blob's decoded
                // date and cannot run in SQL. The result is ordered newest first.
                return _database.Table<T>().Where(x => x.TypeId == typID).ToList().OrderByDescending(x => DadexDateSorter(x)).ToList();
            }
        }

        /// <summary>
        /// Reads a date from the blob through DadexDate whatever the blob's device type, and
        /// requires that date to be present.
        /// </summary>
        private static System.DateTime DadexDateSorter<T>(T model)
            where T : DBBlobModel, new()
        {
            var dt = new DadexDate(RepositoryAccess.Repo)
            {
                BlobModel = model
            };
            return dt.Date.Value;
        }

        public IEnumerable<T> GetObjectsWithTypIDAndRefID<T>(int typID, int refID) where T : DBBlobModel, new()
        {
            lock (_locker)
            {
                // Returns null after CloseDatabase, in the same way as the identifier query above.
                return _database?.Table<T>().Where(x => x.TypeId == typID && x.ReferenceId == refID);
            }
        }

        public IEnumerable<T> GetAllSitesForCustomer<T>(int customerID) where T : SiteModel, new()
        {
            lock (_locker)
            {
                return _database.Table<T>().Where(x => x.CustomerID == customerID);
            }
        }
        public IEnumerable<T> GetSelectedSites<T>() where T : SiteModel, new()
        {
            lock (_locker)
            {
                return _database.Table<T>().Where(x => x.Selected == true);
            }
        }
        public ControlDBModel GetControlModelForKey(int idKey)
        {
            lock (_locker)
            {
                return _database.Table<ControlDBModel>().FirstOrDefault(x => x.IDKey == idKey);
            }
        }

        public SiteModel GetSiteForSiteNo(string siteNo)
        {
            lock (_locker)
            {
                return _database.Table<SiteModel>().FirstOrDefault(x => x.SiteNo == siteNo);
            }
        }

        public IEnumerable<T> GetTableRefWithTypIDAndRef1<T>(int typID, int ref1) where T : TableReferenceModel, new()
        {
            lock (_locker)
            {
                // The rows are ordered by ascending ID.
                return _database.Table<T>().Where(x => x.TypeId == typID && x.RefId1 == ref1)
                                           .OrderBy(x => x.ID);
            }
        }


        public IEnumerable<T> GetTableRefWithTypIDAndRef2s<T>(int typID, int[] ref2s) where T : TableReferenceModel, new()
        {
            lock (_locker)
            {
                // Contains on the array becomes an IN clause, so an empty array matches no rows.
                return _database.Table<T>().Where(x => x.TypeId == typID && ref2s.Contains(x.RefId2));
            }
        }


        public IEnumerable<T> GetTableRefWithTypIDAndRef2<T>(int typID, int ref2) where T : TableReferenceModel, new()
        {
            lock (_locker)
            {
                return _database.Table<T>().Where(x => x.TypeId == typID && x.RefId2 == ref2);
            }
        }

        public int SaveObject<T>(T obj) where T : IDBObject
        {
            lock (_locker)
            {
                try
                {
                    // An ID of 0 marks a row that is not stored yet and is inserted. Any other ID
                    // is treated as an existing row and updated.
                    if (obj.ID != 0)
                    {
                        // Update returns 0 when no row has this ID, so the object is not inserted
                        // as a fallback.
                        return _database.Update(obj);
                    }
                    else
                    {
						
                        return _database.Insert(obj);
                    }
                }
                catch
                {
					Logger.Logger.Log("Error saving object: " + obj);
                    return 0;
                }
            }
        }


		/// <summary>
		/// Saves a batch in one transaction. The return value is the number of rows written, or 0
		/// on error.
		/// </summary>
		public int SaveObjects<T>(IEnumerable<T> objs) where T: IDBObject
		{
            lock (_locker)
            {
                try
                {
                    // A single nonzero ID sends the whole batch to UpdateAll. For example, IDs {0,
                    // 5} are both updated, and the new object is not inserted. An empty batch goes
                    // to InsertAll and returns 0.
                    if(objs.Any(obj => obj.ID != 0))
                    {
						return _database.UpdateAll(objs, true); ;
                    }
                    else
                    {
                        return _database.InsertAll(objs, true);
                    }
                }
                catch
                {
					Logger.Logger.Log("Error saving objects: ");
                }

				return 0; //Faulty
            }
        }

        /// <summary>
        /// Gives one more than the highest numeric site number, 1 when none is numeric, and 1 on
        /// any exception.
        /// </summary>
        public int GetNextSiteNr()
        {
            lock (_locker)
            {
                try
                {
                    IEnumerable<SiteModel> sites = _database.Table<SiteModel>();

                    sites = sites.Where(s =>
                    {
                        // A null SiteNo is replaced by a non-numeric string, so TryParse fails and
                        // the row is dropped without a null dereference.
                        return int.TryParse((s.SiteNo != null) ? s.SiteNo.Trim() : "n", out _);
                    });

                    var ordered = sites.OrderByDescending(x => int.TryParse(x.SiteNo, out int n) ? n : -1);

                    // Example: site numbers "3", "17", "abc" and null leave 3 and 17, sorted as 17
                    // then 3, so the result is 18.
                    if (ordered.Any())
                        return (int.TryParse(ordered.FirstOrDefault().SiteNo, out int n) ? ++n : -1);
                    else
                        return 1;
                }
                catch (Exception e)
                {
					Logger.Logger.Log("DB", " -> Exception in GetNextSiteNr-Function: " + e);
                    return 1;
                }
            }
        }

		public bool DoesSiteNrExist(string siteNo)
		{
            lock (_locker)
            {
				// Exact string comparison, so "7" and "007" count as different numbers.
				return _database.Table<SiteModel>().FirstOrDefault(x => x.SiteNo == siteNo) != null;
			}
		}

		public bool DoesCustomerNrExist(string customerNo)
		{
            lock (_locker)
            {
				return _database.Table<CustomerModel>().FirstOrDefault(x => x.CustomerNo == customerNo) != null;
			}
		}

		public bool DoesEmployeeNrExist(string employeeNo)
		{
            lock (_locker)
            {
				return _database.Table<EmployeeModel>().FirstOrDefault(x => x.EmployeeNo == employeeNo) != null;
			}
		}

		/// <summary>
		/// Same scheme as GetNextSiteNr. Customer numbers "10", "2" and "x" give 11, because the
		/// sort is numeric and not by string.
		/// </summary>
		public int GetNextCustomerNr()
        {
            lock (_locker)
            {
                try
                {
                    // parse all not numeric to -1
                    IEnumerable<CustomerModel> customers = _database.Table<CustomerModel>();

                    // Both the filter and the sort run in memory after the table is loaded,
                    // because TryParse cannot be translated to SQL.
                    customers = customers.Where(x => int.TryParse(x.CustomerNo, out _));

                    customers = customers.OrderByDescending(x => int.TryParse(x.CustomerNo, out int n) ? n : -1);


                    if (customers.Any())
                        return (int.TryParse(customers.First().CustomerNo, out int n) ? ++n : -1);
                    else
                        return 1;
                }
                catch (Exception e)
                {
					Logger.Logger.Log("DB", " -> Exception in GetNextCustomerNr-Function: " + e);
                    return 1;
                }
            }
        }

		internal AbsoluteMinMaxModel GetAbsoluteMinMaxByMeasureId(int measureId)
		{
            lock (_locker)
            {
				// Returns the first row for the measurement, or null when none exists.
				return _database.Table<AbsoluteMinMaxModel>().FirstOrDefault(x => x.MeasureId == measureId);
			}
		}

		/// <summary>
		/// Same scheme as GetNextCustomerNr, applied to employee numbers.
		/// </summary>
		public int GetNextEmployeeNr()
        {
            lock (_locker)
            {
                try
                {
                    IEnumerable<EmployeeModel> employees = _database.Table<EmployeeModel>();

                    employees = employees.Where(x => int.TryParse(x.EmployeeNo, out _));
                    employees = employees.OrderByDescending(x => int.TryParse(x.EmployeeNo, out int n) ? n : -1);

                    if (employees.Any())
                        return (int.TryParse(employees.First().EmployeeNo, out int n) ? ++n : -1);
                    else
                        return 1;
                }
                catch (Exception e)
                {
					Logger.Logger.Log("DB", " -> Exception in GetNextEmployeeNr-Function: " + e);
                    return 1;
                }
            }
        }

        #region Helper
        
        /// <summary>
        /// Will initialise the db connection
        /// </summary>
        public void InitDatabase()
        {
            string directory = GetDatabasePath();
            // CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(directory);

            string fileName = Path.Combine(directory, "VelvaNixDataBase.sqlite");

            // SQLiteConnection creates the file if it does not exist.
            _database = new SQLiteConnection(fileName);

            // CreateTable makes a missing table and adds columns that exist on the model but not
            // in the table. Existing tables and their rows are kept, so these calls are safe to
            // run at every start.
            _database.CreateTable<DBBlobModel>();
            _database.CreateTable<ImageModel>();
            _database.CreateTable<ControlDBModel>();
            _database.CreateTable<CustomerModel>();
            _database.CreateTable<SiteModel>();
            _database.CreateTable<EmployeeModel>();
            _database.CreateTable<SettingsModel>();
            _database.CreateTable<AppSettingsModel>();
            _database.CreateTable<SettingControlModel>();
            _database.CreateTable<TableReferenceModel>();
            _database.CreateTable<ModbusConnectionModel>();
            _database.CreateTable<OwnAddressModel>();
            _database.CreateTable<MarkerModel>();
            _database.CreateTable<AbsoluteMinMaxModel>();
            _database.CreateTable<MqttConnectionControlModel>();
            _database.CreateTable<MqttSubscriptionItem>();
		}

        /// <summary>
        /// Will Defragment SQLLite db
        /// </summary>
        internal void Optimize()
        {
            lock (_locker)
            {
                // VACUUM rebuilds the whole file to reclaim free pages, so it can take a while on
                // a large database.
                int retVAl = _database.Execute("VACUUM");
            }
        }

        /// <summary>
        /// Runs the repairs on a thread pool thread. The result is 0 when nothing was wrong, 1 when
        /// a table was rebuilt, and -1 when a rebuild failed.
        /// </summary>
        public Task<int> CheckDatabase(bool optimize)
        {
            return Task.Run(() =>
            {
                int response = 0;
                response = TryRepairTableDBBlobModel();
                // A failed blob repair returns -1 at once. Otherwise the two results are ORed: 0|0
                // is 0, 1|0 and 0|1 are 1, and 0|-1 and 1|-1 are -1, because -1 has every bit set.
                if (response != -1)
                    response |= TryRepairTableReferenceModel();

                // Optimization runs whatever the repair result was.
                if (optimize)
                    Optimize();

                return response;
            });
        }

        private int TryRepairTableReferenceModel()
        {
            var biDataBase = _database.Table<TableReferenceModel>();

            // A row with a null ID is the corruption being detected, and the table is only rebuilt
            // when at least one exists.
            if (biDataBase.Where(d => d.ID == null).Count() > 0)
            {
                try
                {
                    _database.BeginTransaction();

                    // ToList copies the intact rows into memory before the drop, and everything
                    // after the drop depends on that copy. Rows with a null ID are discarded.
                    var corruptedModels = biDataBase.Where(d => d.ID != null).ToList();
                    _database.DropTable<TableReferenceModel>();
                    _database.CreateTable<TableReferenceModel>();
                    _database.InsertAll(corruptedModels);

                    _database.Commit();
                    return 1; // fixed corrupt DB
                }
                catch
                {
                    _database.Rollback();
                    return -1; // Could not fix corrupted DB
                }
            }
            return 0; // DB not corrupt
        }

        /// <summary>
        /// Rebuilds the blob table keeping only header/child groups. A header is restored only if
        /// it has at least one child, and a child is restored only if its header is. Table
        /// references that pointed at a restored header are relinked to it.
        /// </summary>
        private int TryRepairTableDBBlobModel()
        {
            var biDataBase = _database.Table<DBBlobModel>();

            if (biDataBase.Where(d => d.ID == null).Count() > 0)
            {
                try
                {
                    _database.BeginTransaction();

                    // Copied into memory before the drop. The loops below search this list and not
                    // the dropped table.
                    var corruptedModels = biDataBase.Where(d => d.ID != null).ToList();
                    _database.DropTable<DBBlobModel>();
                    _database.CreateTable<DBBlobModel>();
                    var dateBlobs = corruptedModels.Where(d => d.ReferenceId == 0);
                    foreach (var measureDate in dateBlobs)
                    {
                        // Children and reference rows are matched on the header's ID as it was
                        // before the rebuild, so both lookups must run before the header is
                        // inserted.
                        var refValues = corruptedModels.Where(d => d.ReferenceId == measureDate.ID)
                                                       .ToList();

                        var references = _database.Table<TableReferenceModel>().Where(r => r.RefId2 == measureDate.ID).ToList();

                        if (refValues != null && refValues.Count > 0)
                        {
                            // Insert can give the header a different ID. The next two lines
                            // rewrite the children's ReferenceId and the references' RefId2 to the
                            // ID it has after the insert. For example, if a header moves from 7 to
                            // 1, its children and the references that pointed at 7 are rewritten
                            // to 1.
                            if (_database.Insert(measureDate) == 1)
                            {
                                refValues.ForEach(refVal => refVal.ReferenceId = measureDate.ID);
                                references.ForEach(refTab => refTab.RefId2 = measureDate.ID);
                                _database.InsertAll(refValues);
                                _database.UpdateAll(references);
                            }
                        }
                    }

                    _database.Commit();
                    return 1; // fixed corrupt DB
                }
                catch
                {
                    _database.Rollback();
                    return -1; // Could not fix corrupted DB
                }
            }
            return 0; // DB not corrupt
        }

        /// <summary>
        /// Will close the db connection
        /// </summary>
        public void CloseDatabase()
        {
            lock (_locker)
            {
                // Close, then Dispose, then null, all under the lock. After this, the
                // null-conditional queries return null and the other methods throw.
                _database.Close();
                _database.Dispose();
                _database = null;
            }
        }

        /// <summary>
        /// Returns the database path, below the server path if one is set, otherwise below the application data folder.
        /// </summary>
        /// <returns></returns>
        public static string GetDatabasePath()
        {
            // Null and empty both mean no server path. Either way the database lives in a VelvaNix
            // subfolder.
            if (string.IsNullOrEmpty(ServerDatabasePath))
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelvaNix");
            }
            else
            {
                return Path.Combine(ServerDatabasePath, "VelvaNix");
            }
        }

        #endregion Helper

		public bool ExportMeasurement(int refID, string filename = null, bool deleteExiting = true)
		{
			// The using disposes the export connection when the method returns, whether the export
			// succeeds or fails.
			using var tempDatabase = GetDatabaseFromFilename(ref filename, deleteExiting);
			return DoExportMeasurement(refID, tempDatabase);
		}


		/// <summary>
		/// Filename is passed by ref, so the caller learns the default file name that was chosen.
		/// When deleteExiting is false, exports are added to an existing file.
		/// </summary>
		private static SQLiteConnection GetDatabaseFromFilename(ref string filename, bool deleteExiting)
		{
			if (filename == null)
			{
				var path = GetDatabasePath();
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}

				filename = Path.Combine(path, "savedMeasurement.sqlite");
			}
			// Deleting the file gives a fresh export database with no rows left from earlier
			// exports.
			if (File.Exists(filename) & deleteExiting)
			{
				File.Delete(filename);
			}

			var tempDatabase = new SQLiteConnection(filename);
			return tempDatabase;
		}

		/// <summary>
		/// Copies one header blob, its markers and its children from the main database into the
		/// export connection, inside one transaction on that connection.
		/// </summary>
		private bool DoExportMeasurement(int refID, SQLiteConnection tempDatabase)
        {
            try
            {
                tempDatabase.BeginTransaction();

                tempDatabase.CreateTable<DBBlobModel>();
                // The header is read from the main database through the locked lookup. If it is
                // null, the next call throws and the catch rolls back.
                var measurementDataBlob = GetObjectWithID<DBBlobModel>(refID);
                var dateInfo = GetMeasurementDateByBlob(RepositoryAccess.Repo, measurementDataBlob);
                // Only known device types give a date. For any other type, markers are not
                // exported, but the blobs still are.
                if(dateInfo != null)
				{
                    var markers = GetMarkersForMeasDate<MarkerModel>(MarkerHelper.MakeStringFromDate(dateInfo.Date));
                    if (markers.Any())
					{
                        tempDatabase.CreateTable<MarkerModel>();
                        tempDatabase.InsertAll(markers, true);

                    }
                }

                // The header is inserted before its children, so the children can be relinked to
                // whatever ID the header has after the insert.
                var state = tempDatabase.Insert(measurementDataBlob);

                if (state > 0)
                {
                    var refData = GetObjectsWithRefID<DBBlobModel>(refID).ToList();
                    foreach (var refVal in refData)
                        refVal.ReferenceId = measurementDataBlob.ID;

                    state = tempDatabase.InsertAll(refData, true);

                    tempDatabase.Commit();
                    // Success requires every child to have been written. For example, 3 children
                    // must give an InsertAll count of 3.
                    return state == refData.Count;
                }
            }
            catch (Exception)
            {
                // Ends the failed measurement's transaction, so the next one can begin its own.
                tempDatabase.Rollback();
                return false;
            }

            return false;
        }

        private static MeasurementDate GetMeasurementDateByBlob(IBlobRepository Repo, DBBlobModel dateblob )
		{
            // Chooses the date reader from the blob's device type. Both Modbus types share
            // ModbusDate, and any other type gives null.
            MeasurementDate retVal = (BlobContainer.ETypID)dateblob.TypeId switch
            {
                BlobContainer.ETypID.DADEXFX6xx => new DadexDate(Repo)
                {
                    BlobModel = dateblob
                },
                BlobContainer.ETypID.CymemexDadexFX6xx => new CymemexDadexDate(Repo)
                {
                    BlobModel = dateblob
                },
                BlobContainer.ETypID.ModbusGsmFX6xx => new ModbusDate(Repo)
                {
                    BlobModel = dateblob
                },
                BlobContainer.ETypID.ModbusFX6xx => new ModbusDate(Repo)
                {
                    BlobModel = dateblob
                },
                  _ => null,
            };
            return retVal;
		}

        /// <summary>
        /// Will try to export all measurement handing in and safe these in a seperate database
        /// Note: Filename is optional. Will safe the file to a "default" place.
        /// Possible to store only files(with MeasurementDate and Device-Type) in the File pasted by fileName
        /// </summary>
        /// <param name="refIDs"></param>
        /// <param name="filename"></param>
        /// <param name="updateCount">index = -1: Export went wrong. refIDs.count != 0: Currently exported file</param>
        /// <returns></returns>
        public Task<bool> ExportMeasurements(IEnumerable<int> refIDs, string filename = null, Action<int, int> updateCount = null)
        {
            // Every ID is written to one file, and any existing file is deleted first.
            return Task.Run(()=> { 
            var retVal = true;
            var refIds = refIDs.ToList();

            using var tempDatabase = GetDatabaseFromFilename(ref filename, true);

            for (int i = 0; i < refIds.Count; i++)
                {
                    // Once an export fails, retVal stays false. Later IDs are still exported, but
                    // they all report -1. For example, IDs [5, 8, 9] with 8 failing report (1, 3),
                    // (-1, -1), (-1, -1) and return false.
                    retVal &= DoExportMeasurement(refIds[i], tempDatabase);

                    if (retVal)
						updateCount?.Invoke(i + 1, refIds.Count);
					else
                        updateCount?.Invoke(-1, -1);
                }

                return retVal;
            });
        }

        /// <summary>
        /// will import the measurement from the specified file and saves it in the database.
        /// Filename is optional. Will use the "default" location to import the measurements. Hereby only, the without
        /// using the filename given imported data will be stored there.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public Task<bool> ImportMeasurement(string filename = null, Action<int,int> updateCount = null)
        {
            // If no filename is given, replace with the standard save location
            if (filename == null)
            {
                // The default folder is not created here. A missing file is created empty by the
                // connection, so the import then finds no headers and returns false.
                var path = GetDatabasePath();
                filename = Path.Combine(path, "savedMeasurement.sqlite");
            }

            return Task.Run(() =>
            {
                using var tempDatabase = new SQLiteConnection(filename);
                tempDatabase.BeginTransaction();

                // Ensures the table exists, so that the query below works even on a file that has
                // no blob table.
                tempDatabase.CreateTable<DBBlobModel>();

                /* First get the header of the file*/
                var allMeasurementBlobs = tempDatabase.Table<DBBlobModel>().Where(m => m.ReferenceId == 0).ToList();

                if (allMeasurementBlobs?.Count > 0)
                {
                    var retVal = true;
                    updateCount?.Invoke(0, allMeasurementBlobs.Count);
                    int measureCount = 1;
                    
                    foreach (var dateBlob in allMeasurementBlobs)
                    {
                        var referenceID = dateBlob.ID;
                        var dataBlobs = tempDatabase.Table<DBBlobModel>().Where(m => m.ReferenceId == referenceID).ToList();
                        // A header with no children is neither imported nor counted in progress.
                        // For example, with 3 headers and one empty, progress goes (0, 3), (1, 3),
                        // (2, 3).
                        if (dataBlobs.Count > 0)
                        {
                            // Resetting the ID to 0 makes the save insert the header as a new row.
                            // The children are then linked to the header's ID as read after the
                            // save.
                            dateBlob.ID = 0;
                            var ret = RepositoryAccess.Repo.SaveObject(dateBlob, true, true);
                            if(ret > 0)
							{
                                dataBlobs.ForEach(blob =>
                                {
                                    // Each child is reset to ID 0 so it is inserted, and it is
                                    // relinked to the header's ID in the main database.
                                    blob.ID = 0;
                                    blob.ReferenceId = dateBlob.ID;
                                });

                                ret = RepositoryAccess.Repo.SaveObjects(dataBlobs, true, true);
                                updateCount?.Invoke(measureCount++, allMeasurementBlobs.Count);
                                retVal &= ret == dataBlobs.Count;
                            }
							else
							{
                                updateCount?.Invoke(-1, -1);
                                // Returns without committing, after signalling (-1, -1) to the
                                // caller.
                                return false;
                            }
                        }
						// The marker copy runs inside the header loop, so the file's markers are
						// passed to SaveMarker once for each header. A file without a marker table
						// throws here, and the catch ignores it.
						try
						{
							var markers = tempDatabase.Table<MarkerModel>();
                            foreach (var marker in markers)
							{
                                RepositoryAccess.Repo.SaveMarker(marker);
							}
						}
						catch(Exception)
						{
						}

					}

					tempDatabase.Commit();
					return retVal;
                }

                return false;
            });
        }


        /// <summary>
        /// Copies the database file from the VelvaNix folder to the destroination path.
        /// </summary>
        /// <param name="destinationPath"></param>
        internal void BackupDatabase(string destinationPath)
        {
            // Copies the main schema of the open connection to the destination file through
            // SQLite's backup API.
            _database.Backup(destinationPath, "main");
        }
		#region MQTT

		internal bool SaveSubscription(MqttSubscriptionItem subscriptionItem)
		{
			int i = SaveObject(subscriptionItem);
			// True when SaveObject wrote a row. It gives 0 both on error and when an update
			// matched no row.
			return i > 0;
		}

		internal IEnumerable<MqttSubscriptionItem> GetSubscriptionsByID(int clientId)
        {
			lock (this)
			{
				// Returns every subscription stored for the given client ID.
				return _database.Table<MqttSubscriptionItem>().Where(item => item.ClientId == clientId);
			}
		}

		public bool DeleteSubscription(MqttSubscriptionItem subscriptionItem)
		{
			lock (this)
			{
				// Deletes by the item's primary key, so an item with ID 0 that was never saved
				// matches no row.
				var result = _database.Delete<MqttSubscriptionItem>(subscriptionItem.ID);
				return result > 0;
			}
		}

		#endregion

		#region Database fields

		private static readonly Object _locker = new Object();    //static object to make the connection thread safe

		/// <summary>
		/// Loaded from the settings once, when the class is first used.
		/// </summary>
		private static string _serverDatabasePath = Settings.Default.DatabasePath;

        /// <summary>
        /// Each instance owns its own connection, but the static lock is shared. The field is null
        /// after CloseDatabase.
        /// </summary>
        private SQLiteConnection _database;

        #endregion Database fields
    }
}
