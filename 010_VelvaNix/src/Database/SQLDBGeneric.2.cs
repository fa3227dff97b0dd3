using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DatabaseClasses;
using SQLite;

namespace VelvaNix.DataBase
{
    public class SQLDBGeneric
    {
        private static readonly object _locker = new object();
        private static string _serverDatabasePath = Properties.Settings.Default.DatabasePath;

        public SQLDBGeneric()
        {
            // Closes the database file when the program announces shutdown.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<Message.ShutDownMessage>(this, msg => { CloseDatabase(); });
            InitDatabase();
        }

        private SQLiteConnection Database { get; set; }

        /// <summary>
        /// deletes the measurement marker for the given measurement date and the given marker
        /// </summary>
        public int DeleteLastMarker(string timeStampMeas, string marker)
        {
            string command;
            // Some markers are matched by their Comment column, all others by Counter; the same
            // marker string is bound as the second parameter in both cases.
            if (Helper.MarkerHelper.IsFxxxDutotecMarker(marker))
            {
                command = "DELETE FROM MarkerModel WHERE TimeStampMeas=? AND Comment=?";
            }
            else
            {
                command = "DELETE FROM MarkerModel WHERE TimeStampMeas=? AND Counter=?";
            }

            // Runs without taking _locker. Returns the number of deleted rows.
            return Database.Execute(command, timeStampMeas, marker);
        }

        public IEnumerable<T> GetMarkersForMeasDate<T>(string timeStampMeas) where T : ClientModels.MarkerModel, new()
        {
            lock (_locker)
            {
                // The lock only covers building the query. Rows are read when the caller
                // enumerates, after the lock is released. The same holds for the other methods
                // that return a table query.
                return Database.Table<T>().Where(x => x.TimeStampMeas == timeStampMeas);
            }
        }

        public List<TableName> GetAllDatabaseTables()
        {
            List<TableName> tableNames = new List<TableName>();
            // The column is aliased to Archiv so it maps onto the TableName property of that name.
            tableNames = Database.Query<TableName>("SELECT name AS Archiv FROM sqlite_master WHERE type = 'table'");
            return tableNames;
        }

        public int ExecuteQuery(string SQL)
        {
            // Runs the given SQL text as is, without the lock. Returns the number of changed rows.
            return Database.Execute(SQL);
        }

        /// <summary>
        ///     Deletes the object with the specified id in the database.
        /// </summary>
        /// <typeparam name="T">The type of the table in the database specified.</typeparam>
        /// <param name="id">The identifier of the object to be deleted within the specified table.</param>
        /// <returns></returns>
        public int DeleteObject<T>(int id)
        {
            try
            {
                lock (_locker)
                {
                    // A failure returns 0, the same as when no row had this id.
                    return Database.Delete<T>(id);
                }
            }
            catch (Exception)
            {
            }

            return 0;
        }

        public int DeleteBlobsWithRefID(int refID)
        {
            try
            {
                lock (_locker)
                {
                    return Database.Execute("DELETE FROM DBBlobModel WHERE ReferenceId=?", new object[] { refID });
                }
            }
            catch (Exception )
            {
            }
            return 0;
        }

        /// <summary>
        ///     Gets all objects of the table which is indicated by Type T.
        /// </summary>
        /// <typeparam name="T">The type of the table in the database specified.</typeparam>
        /// <returns></returns>
        public IEnumerable<T> GetAllObjects<T>() where T : new()
        {
            lock (_locker)
            {
                return Database.Table<T>();
            }
        }

        /// <summary>
        /// Deletes all objects of the table given by type T.
        /// </summary>
        /// <typeparam name="T">The type of the table in the database specified.</typeparam>
        /// <returns>deleted objects</returns>
        public int DeleteAll<T>()
        {
            lock (_locker)
            {
                return Database.DeleteAll<T>();
            }
        }

        /// <summary>
        ///     Gets the object from the table as specified throug type T which has a matching id as parameterID
        /// </summary>
        /// <typeparam name="T">The type of the table in the database specified.</typeparam>
        /// <param name="parameterID"></param>
        /// <returns></returns>
        public T GetObjectWithID<T>(int parameterID) where T: class, DatabaseClasses.IDBObject, new()
        {
            lock (_locker)
            {
                try
                {
                    // Returns null both when no row matches and when the query throws.
                    return Database.Table<T>().FirstOrDefault(x => x.ID == parameterID);
                }
                catch (Exception)
                {
                }

                return default(T);
            }
        }

        /// <summary>
        /// Gets all IEnumerable of objects with specified refID where type T
        /// </summary>
        /// <typeparam name="T">Type of the model to filter objects</typeparam>
        /// <param name="refID">The reference identifier.</param>
        /// <returns></returns>
        public IEnumerable<T> GetObjectsWithRefID<T>(int refID) where T : DBBlobModel, new()
        {
            lock (_locker)
            {
                return Database.Table<T>().Where(x => x.ReferenceId == refID);
            }
        }

        public IEnumerable<T> GetTableRefWithTypIDAndIdentifier<T>(int typID, int identifier) where T : CommandCommunication.SelectedControl.SettingControlModel, new()
        {
            lock (_locker)
            {
                return Database.Table<T>().Where(x => x.TypeId == typID && x.Identifier == identifier);
            }
        }

        /// <summary>
        ///     Gets the objects with the typID (must be defined in the typID Enumeration list for each table)
        /// </summary>
        /// <typeparam name="T">Type of the DBBlobModel</typeparam>
        /// <param name="typID">The typ identifier.</param>
        /// <returns></returns>
        public IEnumerable<T> GetObjectsWithTypID<T>(int typID) where T : DBBlobModel, new()
        {
            lock (_locker)
            {
                // Where runs in SQL; the rows are then loaded with ToList so the in-memory
                // DadexDateSorter can order them, newest date first.
                return Database.Table<T>().Where(x => x.TypeId == typID).ToList().OrderByDescending(x => DadexDateSorter(x)).ToList();
            }
        }

        private static DateTime DadexDateSorter<T>(T model) where T : DBBlobModel, new()
        {
            return new DadexModels.Model.DadexDate(RepositoryAccess.Repo) { BlobModel = model }.Date.Value;
        }

        public IEnumerable<T> GetObjectsWithTypIDAndRefID<T>(int typID, int refID) where T : DBBlobModel, new()
        {
            lock (_locker)
            {
                return Database.Table<T>().Where(x => x.TypeId == typID && x.ReferenceId == refID);
            }
        }

        /// <summary>
        /// Gets all sites for the given customerID
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="customerID"></param>
        /// <returns></returns>
        public IEnumerable<T> GetAllSitesForCustomer<T>(int customerID) where T : ClientModels.SiteModel, new()
        {
            lock (_locker)
            {
                return Database.Table<T>().Where(x=>x.CustomerID == customerID);
            }
        }
        /// <summary>
        /// Returns the selected Objects for the type T
        /// </summary>
        public IEnumerable<T> GetSelectedSites<T>() where T : ClientModels.SiteModel, new()
        {
            lock (_locker)
            {
                return Database.Table<T>().Where(x => x.Selected == true);
            }
        }

        /// <summary>
        /// gets the ControlDBModel entry for the IDKey
        /// </summary>
        /// <param name="idKey"></param>
        /// <returns></returns>
        public Model.ControlDBModel GetControlModelForKey(int idKey)
        {
            lock (_locker)
            {
                return Database.Table<Model.ControlDBModel>().FirstOrDefault(x => x.IDKey == idKey);
            }
        }

        /// <summary>
        /// Gets the sitemodel for the given siteNo
        /// </summary>
        /// <param name="siteNo"></param>
        /// <returns></returns>
        public ClientModels.SiteModel GetSiteForSiteNo(string siteNo)
        {
            lock (_locker)
            {
                return Database.Table<ClientModels.SiteModel>().FirstOrDefault(x => x.SiteNo == siteNo);
            }
        }

        /// <summary>
        ///     Gets the objects with the typID (must be defined in the typID Enumeration list for each table)
        /// </summary>
        /// <typeparam name="T">Type of the DBBlobModel</typeparam>
        /// <param name="typID">The typ identifier.</param>
        /// <param name="ref1">ReferenceNrOfPlant</param>
        /// <returns></returns>
        public IEnumerable<T> GetTableRefWithTypIDAndRef1<T>(int typID, int ref1) where T : TableReferenceModel, new()
        {
            lock (_locker)
            {
                var query = Database.Table<T>().Where(x => x.TypeId == typID && x.RefId1 == ref1);
                return query.OrderBy(x=>x.ID); // ORDER BY ID is important! otherwise the first entry of the received rows in version 0.0.3 propably could be the last entry! handle with care!
            }
        }

        
        public IEnumerable<T> GetTableRefWithTypIDAndRef2<T>(int typID, int ref2) where T : TableReferenceModel, new()
        {
            lock (_locker)
            {
                return Database.Table<T>().Where(x => x.TypeId == typID && x.RefId2 == ref2);
            }
        }

        /// <summary>
        /// Saves the object into the database. If it has already an ID, the database entry will be updated. Otherwise a new entry will be created.
        /// </summary>
        /// <typeparam name="T">The type of the table in the database specified.</typeparam>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        public int SaveObject<T>(T obj) where T: DatabaseClasses.IDBObject
        {
            lock (_locker)
            {
                try
                {
                    // An ID of 0 marks an object that is not stored yet. Returns the number of
                    // changed rows, or 0 on any exception.
                    if (obj.ID != 0)
                        return Database.Update(obj);
                    else
                        return Database.Insert(obj);
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Saves multiple objects to the database.
        /// If one object has an ID already, all are saved by updating.
        /// </summary>
        /// <typeparam name="T">The type of the table in the database specified.</typeparam>
        /// <param name="objs">The objects.</param>
        /// <returns></returns>

        public int SaveObjects<T>(IEnumerable<T> objs) where T : IDBObject
        {
            lock (_locker)
            {
                try
                {
                    // A single stored object makes the whole batch an update, so new objects in a
                    // mixed batch are not inserted. Both paths run in one transaction.
                    if (objs.Any(obj => obj.ID != 0))
                        return Database.UpdateAll(objs, true);
                    else
                        return Database.InsertAll(objs, true);
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Gets the next site nr which sould be defined by the server.
        /// Checks each site for correct id conversion. If an exception occours, 1 is returned.
        /// </summary>
        /// <returns></returns>
        public int GetNextSiteNr()
        {
            lock (_locker)
            {
                try
                {
                    // The table is typed as IEnumerable, so TryParse filtering and sorting happen
                    // in memory over all rows.
                    IEnumerable<ClientModels.SiteModel> sites = Database.Table<ClientModels.SiteModel>();
                    // Numbers that do not parse as int are ignored. For "7", "12" and "A3" the
                    // result is 13; "0012" counts as 12.
                    sites = sites.Where(x => { int siteNo; return int.TryParse(x.SiteNo, out siteNo); });
                    sites = sites.OrderByDescending(x =>
                    {
                        int siteNo;
                        return (int.TryParse(x.SiteNo, out siteNo) ? siteNo : -1);
                    });

                    if (sites.Any())
                    {
                        int siteNo;
                        var nextNr = int.TryParse(sites.First().SiteNo, out siteNo) ? siteNo + 1 : -1;
                        return nextNr;
                    }
                    // Without any numeric site number, numbering starts at 1.
                    return 1;
                }
                catch (Exception)
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Does the site nr exist in the database?
        /// </summary>
        /// <param name="siteNo"></param>
        /// <returns></returns>
        public bool DoesSiteNrExist(string siteNo)
        {
            lock (_locker)
            {
                return Database.Table<ClientModels.SiteModel>().FirstOrDefault(x => x.SiteNo == siteNo) != null;
            }
        }
        /// <summary>
        /// Does the customer nr exist in the database?
        /// </summary>
        /// <param name="customerNo"></param>
        /// <returns></returns>
        public bool DoesCustomerNrExist(string customerNo)
        {
            lock (_locker)
            {
                return Database.Table<ClientModels.CustomerModel>().FirstOrDefault(x => x.CustomerNo == customerNo) != null;
            }
        }
        /// <summary>
        /// Does the Employee nr exist in the database?
        /// </summary>
        /// <param name="employeeNo"></param>
        /// <returns></returns>
        public bool DoesEmployeeNrExist(string employeeNo)
        {
            lock (_locker)
            {
                return Database.Table<ClientModels.EmployeeModel>().FirstOrDefault(x => x.EmployeeNo == employeeNo) != null;
            }
        }
        /// <summary>
        /// Gets the next customer nr which sould be defined by the server.
        /// Checks each site for correct id conversion. If an exception occours, 1 is returned.
        /// </summary>
        /// <returns></returns>
        public int GetNextCustomerNr()
        {
            lock (_locker)
            {
                try
                {
                    IEnumerable<ClientModels.CustomerModel> customers = Database.Table<ClientModels.CustomerModel>();
                    // Same rule as GetNextSiteNr: the highest numeric customer number plus 1,
                    // otherwise 1.
                    customers = customers.Where(x => { int customerNo; return int.TryParse(x.CustomerNo, out customerNo); });
                    customers = customers.OrderByDescending(x => {
                        int siteNo; 
                        return (int.TryParse(x.CustomerNo, out siteNo) ? siteNo : -1);
                    });

                    if (customers.Any())
                    {
                        int siteNo;
                        var nextNr = int.TryParse(customers.First().CustomerNo, out siteNo) ? siteNo + 1 : -1;
                        return nextNr;
                    }
                    return 1;
                }
                catch (Exception)
                {
                    return 1;
                }
            }
        }

        internal Model.AbsoluteMinMaxModel GetAbsoluteMinMaxByMeasureId(int measureId)
        {
            lock (_locker)
            {
                return Database.Table<Model.AbsoluteMinMaxModel>().FirstOrDefault(x => x.MeasureId == measureId);
            }
        }

        /// <summary>
        /// Gets the next employee nr which sould be defined by the server.
        /// Checks each site for correct id conversion. If an exception occours, 1 is returned.
        /// </summary>
        /// <returns></returns>
        public int GetNextEmployeeNr()
        {
            lock (_locker)
            {
                try
                {
                    IEnumerable<ClientModels.EmployeeModel> customers = Database.Table<ClientModels.EmployeeModel>();
                    // Same rule as GetNextSiteNr, applied to employee numbers.
                    customers = customers.Where(x => { int EmployeeNo; return int.TryParse(x.EmployeeNo, out EmployeeNo); });
                    customers = customers.OrderByDescending(x =>
                    {
                        int siteNo;
                        return (int.TryParse(x.EmployeeNo, out siteNo) ? siteNo : -1);
                    });

                    if (customers.Any())
                    {
                        int siteNo;
                        var nextNr = int.TryParse(customers.First().EmployeeNo, out siteNo) ? siteNo + 1 : -1;
                        return nextNr;
                    }
                    return 1;
                }
                catch (Exception )
                {
                    return 1;
                }
            }
        }

        public void InitDatabase()
        {
            var databasePath = GetDatabasePath();
            // The folder must exist before the connection opens, because SQLite creates the file
            // but not its folders.
            Directory.CreateDirectory(databasePath);

            databasePath = Path.Combine(databasePath, "VelvaNixDataBase.sqlite");

            Database = new SQLiteConnection(databasePath);

            // CreateTable leaves an existing table and its rows in place and adds missing columns,
            // so this runs on every start.
            Database.CreateTable<DBBlobModel>();
            Database.CreateTable<ClientModels.CustomerModel>();
            Database.CreateTable<ClientModels.SiteModel>();
            Database.CreateTable<ClientModels.SettingsModel>();
            Database.CreateTable<TableReferenceModel>();
            Database.CreateTable<SELROVIA.Modbus.ModbusConnectionModel>();
            Database.CreateTable<Model.AppSettingsModel>();
            Database.CreateTable<CommandCommunication.SelectedControl.SettingControlModel>();
            Database.CreateTable<ClientModels.OwnAddressModel>();
            Database.CreateTable<ClientModels.EmployeeModel>();
            Database.CreateTable<ClientModels.ImageModel>();
            Database.CreateTable<Model.ControlDBModel>();
            Database.CreateTable<ClientModels.MarkerModel>();

            Database.CreateTable<Model.AbsoluteMinMaxModel>();
        }

        public void CloseDatabase()
        {
            lock (_locker)
            {
                // After this the instance has no connection; InitDatabase must run again before
                // any other call.
                Database.Close();
                Database.Dispose();
                Database = null;
            }
        }

        public static string ServerDatabasePath
        {
            get { return _serverDatabasePath; }
            set
            {
                // Only a changed value is written to the user settings. The open connection keeps
                // its file until InitDatabase runs again.
                if (_serverDatabasePath != value)
                {
                    _serverDatabasePath = value;
                    Properties.Settings.Default.DatabasePath = _serverDatabasePath;
                    Properties.Settings.Default.Save();
                }

            }
        }

        public static string GetDatabasePath()
        {
            // An empty path falls back to the user's AppData folder. "VelvaNix" is always appended,
            // for example a server path "D:\Share" gives "D:\Share\VelvaNix".
            if (String.IsNullOrEmpty(ServerDatabasePath))
            {
                var databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VelvaNix");
                return databasePath;
            }
            else
            {
                var databasePath = Path.Combine(ServerDatabasePath, "VelvaNix");
                return databasePath;
            }
        }

        public bool ExportMeasurement(int refID, string filename = null, bool deleteExiting = true)
        {
            if (filename == null)
            {
                var databasePath = GetDatabasePath();
                if (!Directory.Exists(databasePath)) Directory.CreateDirectory(databasePath);
                // Without a file name, export and import share this file in the database folder.
                filename = Path.Combine(databasePath, "savedMeasurement.sqlite");
            }
            // With deleteExiting false the measurement is added to an existing file.
            if (File.Exists(filename) & deleteExiting) File.Delete(filename);
            using (SQLiteConnection ExportDatabase = new SQLiteConnection(filename))
            {
            ExportDatabase.CreateTable<DBBlobModel>();
            // The parent keeps its local ID in the export file, so ImportMeasurement can match its
            // children by that ID.
            var blob = GetObjectWithID<DBBlobModel>(refID);
            int ret = ExportDatabase.Insert(blob);

            if (ret > 0)
            {
                var models = GetObjectsWithRefID<DBBlobModel>(refID).ToList();
                foreach (var model in models)
                    model.ReferenceId = blob.ID;
                ret = ExportDatabase.InsertAll(models);
                // A parent with no children still counts as success, since 0 equals 0.
                return ret == models.Count;
            }
            else return false;
            }
        }
        public bool ExportMeasurements(IEnumerable<int> refIDs, string filename = null)
        {
            bool ret = true;
            var first = refIDs.FirstOrDefault();
            foreach (var refID in refIDs)
            {
                // Only the pass for the first ID clears the file; later measurements are appended
                // to it. An empty sequence returns true and writes no file.
                ret &= ExportMeasurement(refID, filename, first == refID);
            }
            return ret;
        }

        public bool ImportMeasurement(string filename = null)
        {
            if (filename == null)
            {
                var databasePath = GetDatabasePath();
                filename = Path.Combine(databasePath, "savedMeasurement.sqlite");
            }
            using (SQLiteConnection ExportDatabase = new SQLiteConnection(filename))
            {
            ExportDatabase.CreateTable<DBBlobModel>();
            // A row with ReferenceId 0 is a measurement parent; its children carry that parent's
            // ID from the export file as ReferenceId.
            var blobs = ExportDatabase.Table<DBBlobModel>().Where(m => m.ReferenceId == 0);
            // Count() runs one query and the foreach runs it again.
            if (blobs?.Count() > 0)
            {
                bool ret = true;
                foreach (var blob in blobs)
                {
                    int referenceID = blob.ID;
                    var models = ExportDatabase.Table<DBBlobModel>().Where(m => m.ReferenceId == referenceID).ToList();
                    // A parent without children ends the import with false. Parents imported
                    // before it stay in the local database.
                    if (models.Count > 0)
                    {
                        blob.ID = 0;
                        // ID was reset to 0 so SaveObject inserts a new row. Saving goes through
                        // RepositoryAccess.Repo, not through this instance.
                        var refID = RepositoryAccess.Repo.SaveObject(blob);
                        if (refID > 0)
                        {
                            foreach (var model in models)
                            {
                                model.ID = 0;
                                // The children point at the key the local insert wrote back into
                                // blob.ID, not at the key they had in the export file.
                                model.ReferenceId = blob.ID;    
                            }

                            refID = RepositoryAccess.Repo.SaveObjects(models);
                            // True only if every child row was inserted; a failure does not stop
                            // the loop, it only turns the result false.
                            ret &= refID == models.Count();
                        }
                        else return false;
                    }
                    else return false;
                }
                return ret;
            }
            else return false;
            }
        }
    }
}
