/*
 * Adapts the SQLDBGeneric database layer to IDataRepository. Almost every method forwards to one
 * private SQLDBGeneric instance created in the constructor and adds UI side effects around the
 * call. Before the call, many methods put the UI into a busy state through UIHelper.SetBusyState;
 * some always do, others only under a waitCursor or silent flag. After a successful save or
 * delete, a method can broadcast the affected object through the MvvmLight messenger with the
 * token "DataBaseUpdate", run on the UI thread. Reads, lookups, DeleteAll, DeleteLastMarker,
 * import and export send no message.
 */
using ClientModels;
using DatabaseClasses;
using VelvaNix.Helper;
using VelvaNix.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.DataBase
{
    public class SQLRepository : IDataRepository
    {
        public SQLRepository()
        {
            // Each repository owns a separate SQLDBGeneric. InitDatabase and CloseDatabase act on
            // this same instance.
            SQLDatabase = new SQLDBGeneric();
        }

        private SQLDBGeneric SQLDatabase { get; set; }

        public List<TableName> GetArchivedTables()
        {
            List<TableName> tableNames = SQLDatabase.GetAllDatabaseTables();
            // Keeps a table only when its Archiv text contains "DBBlobModel2". Contains is an
            // ordinal, case-sensitive match.
            tableNames = tableNames.Where(x => x.Archiv.Contains("DBBlobModel2")).ToList();
            return tableNames;
        }

        #region IBlobRepository
        /// <summary>
        /// Runs the SQL text unchanged, with no busy state and no message, and returns the
        /// affected-row count that SQLDBGeneric reports.
        /// </summary>
        public int ExecuteQuery(string SQL)
        {
            int NoAffected = SQLDatabase.ExecuteQuery(SQL);
            return NoAffected;
        }

        /// <summary>
        /// Deletes the blobs referencing this blob before the blob itself and returns the sum of
        /// both counts. For example, two referencing rows plus the blob give 3. The waitCursor and
        /// silent flags are independent.
        /// </summary>
        public int DeleteBlob(DBBlobModel blob, bool silent, bool waitCursor = true)
        {
            if (waitCursor)
            {
                UIHelper.SetBusyState();
            }
            int NoAffected = 0;
            NoAffected += DeleteRefBlobs(blob);
            NoAffected += SQLDatabase.DeleteObject<DBBlobModel>(blob.ID);

            if (!silent)
            {
                // The message carries the deleted blob instance. Subscribers receive the object
                // after its row is gone.
                SendMessage(blob);
            }
            return NoAffected;
        }

        private int DeleteRefBlobs(DBBlobModel blob)
        {
            int NoAffected = 0;
            NoAffected += SQLDatabase.DeleteBlobsWithRefID(blob.ID);
            return NoAffected;
        }
        #endregion IBlobRepository

        #region IBaseRepository

        public int DeleteObject<T>(T obj) where T : IDBObject
        {
            // Unlike DeleteBlob, this always sets the busy state and always sends the message;
            // there is no flag to suppress either.
            UIHelper.SetBusyState();

            int NoAffected = SQLDatabase.DeleteObject<T>(obj.ID);
            SendMessage(obj);
            return NoAffected;
        }

        public IEnumerable<T> GetAllObjects<T>(bool waitCursor) where T : new()
        {
            if (waitCursor)
                UIHelper.SetBusyState();

            return SQLDatabase.GetAllObjects<T>();
        }

        /// <summary>
        /// Here silent controls only the busy state, because read methods never send a message.
        /// </summary>
        public IEnumerable<T> GetAllSitesForCustomer<T>(int customerID, bool silent = false) where T : SiteModel, new()
        {
            if (!silent)
                UIHelper.SetBusyState();

            return SQLDatabase.GetAllSitesForCustomer<T>(customerID);
        }

        public IEnumerable<T> GetSelectedSites<T>() where T : SiteModel, new()
        {
            UIHelper.SetBusyState();
            return SQLDatabase.GetSelectedSites<T>();
        }

        public IEnumerable<DBBlobModel> GetBlobsWithRefID(int refID, bool waitCursor = true)
        {
            if (waitCursor)
                UIHelper.SetBusyState();
            IEnumerable<DBBlobModel> blobs = SQLDatabase.GetObjectsWithRefID<DBBlobModel>(refID);
            return blobs;
        }

        public IEnumerable<DBBlobModel> GetBlobsWithTypID(int typID, bool silent = false)
        {
            if (!silent)
                UIHelper.SetBusyState();

            return SQLDatabase.GetObjectsWithTypID<DBBlobModel>(typID);
        }

        public IEnumerable<DBBlobModel> GetBlobsWithTypIDAndRefID(int typID, int refID, bool silent = false)
        {
            if (!silent)
                UIHelper.SetBusyState();

            return SQLDatabase.GetObjectsWithTypIDAndRefID<DBBlobModel>(typID, refID);
        }

        public T GetObjectWithID<T>(int id, bool silent = false) where T : class, IDBObject, new()
        {
            if (!silent)
                UIHelper.SetBusyState();

            return SQLDatabase.GetObjectWithID<T>(id);
        }

        public IEnumerable<TableReferenceModel> GetTableRefWithTypIDAndRef1(int typID, int ref1, bool silent = false)
        {
            if (!silent)
                UIHelper.SetBusyState();
            return SQLDatabase.GetTableRefWithTypIDAndRef1<TableReferenceModel>(typID, ref1);
        }

        public IEnumerable<TableReferenceModel> GetTableRefWithTypIDAndRef2(int typID, int ref2, bool silent = false)
        {
            if (!silent)
                UIHelper.SetBusyState();
            return SQLDatabase.GetTableRefWithTypIDAndRef2<TableReferenceModel>(typID, ref2);
        }

        /// <summary>
        /// waitCursor controls the busy state, and silent controls the DataBaseUpdate message.
        /// SaveMarker passes false for both.
        /// </summary>
        public int SaveObject<T>(T obj, bool waitCursor, bool silent) where T : IDBObject
        {
            try
            {
                if (waitCursor)
                    UIHelper.SetBusyState();

                // Any exception from here on is passed on to the caller. A 0 result therefore
                // means nothing was written.
                var NoAffected = SQLDatabase.SaveObject(obj);
                // Reached only after SQLDBGeneric.SaveObject returns, so a save that throws sends
                // no message.
                if (!silent)
                {
                    SendMessage(obj);
                }
                return NoAffected;
            }
            catch (Exception )
            {
                throw;
            }
            return 0;
        }

        /// <summary>
        /// Sends one notification for the whole batch, carrying only the last object. Exceptions
        /// are passed on to the caller, as in SaveObject.
        /// </summary>
        public int SaveObjects<T>(IEnumerable<T> objs, bool waitCursor, bool silent) where T : IDBObject
        {
            try
            {
                if (waitCursor)
                    UIHelper.SetBusyState();

                // The whole batch goes to SQLDBGeneric in one call, and the returned count covers
                // all objects.
                int NoAffected = SQLDatabase.SaveObjects<T>(objs);
                // An empty sequence sends no notification. The sequence is enumerated a second
                // time here.
                if (!silent && objs.Any())
                {
                    SendMessage(objs.Last());
                }
                return NoAffected;
            }
            catch (Exception )
            {
                throw;
            }

            return 0;
        }

        /// <summary>
        /// CheckBeginInvokeOnUI sends immediately when already on the UI thread. Otherwise it
        /// queues the send to the dispatcher, so the saving method can return before subscribers
        /// run. MvvmLight requires DispatcherHelper.Initialize to have been called on the UI thread
        /// first.
        /// </summary>
        protected static void SendMessage<T>(T obj)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                // The message type is the compile-time T of the caller. For example, SaveMarker
                // sends a MarkerModel, and recipients registered for a base type receive it only
                // if they opted in to derived messages.
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(obj, "DataBaseUpdate");
            });
        }
        #endregion IBaseRepository

        #region ISelectedControlRepository

        public IEnumerable<CommandCommunication.SelectedControl.SettingControlModel> GetTableRefWithTypIDAndIdentifier(int typID, int identifier)
        {
            UIHelper.SetBusyState();
            return SQLDatabase.GetTableRefWithTypIDAndIdentifier<CommandCommunication.SelectedControl.SettingControlModel>(typID, identifier);
        }
        #endregion

        /// <summary>
        /// Removes every row of T's table, with the busy state set but no message.
        /// </summary>
        public int DeleteAll<T>()
        {
            UIHelper.SetBusyState();
            return SQLDatabase.DeleteAll<T>();
        }
        #region IClientRepository
        /// <summary>
        /// The three next-number methods always set the busy state and send no message.
        /// </summary>
        public int GetNextSiteNr()
        {
            UIHelper.SetBusyState();
            return SQLDatabase.GetNextSiteNr();
        }

        public int GetNextCustomerNr()
        {
            UIHelper.SetBusyState();

            return SQLDatabase.GetNextCustomerNr();
        }

        public int GetNextEmployeeNr()
        {
            UIHelper.SetBusyState();

            return SQLDatabase.GetNextEmployeeNr();
        }
        #endregion IClientRepository

        #region IDataRepository
        /// <summary>
        /// No busy state is set here. The same holds for every method below, which forward straight
        /// to SQLDBGeneric.
        /// </summary>
        public ControlDBModel GetControlModelForKey(int idKey)
        {
            return SQLDatabase.GetControlModelForKey(idKey);
        }
        #endregion

        public void InitDatabase()
        {
            SQLDatabase.InitDatabase();
        }
        public void CloseDatabase()
        {
            SQLDatabase.CloseDatabase();
        }

        #region IModbusRepository
        public SiteModel GetSiteForSiteNo(string siteNo)
        {
            return SQLDatabase.GetSiteForSiteNo(siteNo);
        }

        public bool DoesSiteNrExist(string siteNo)
        {
            return SQLDatabase.DoesSiteNrExist(siteNo);
        }

        public bool DoesCustomerNrExist(string customerNo)
        {
            return SQLDatabase.DoesCustomerNrExist(customerNo);
        }

        public bool DoesEmployeeNrExist(string employeeNo)
        {
            return SQLDatabase.DoesEmployeeNrExist(employeeNo);
        }

        public IEnumerable<MarkerModel> GetMarkersForMeasDate(string measureDate)
        {
            return SQLDatabase.GetMarkersForMeasDate<MarkerModel>(measureDate);
        }

        /// <summary>
        /// Goes through SaveObject with no busy cursor but with a notification, so save failures
        /// are passed on to the caller.
        /// </summary>
        public int SaveMarker(MarkerModel markerModel)
        {
            // Goes through SaveObject with waitCursor false and silent false.
            return SaveObject(markerModel, false, false);
        }

        /// <summary>
        /// Unlike SaveMarker, this deletes through SQLDBGeneric directly, so no DataBaseUpdate
        /// message is sent.
        /// </summary>
        public int DeleteLastMarker(string measureDate, string marker)
        {
            return SQLDatabase.DeleteLastMarker(measureDate, marker);
        }

        public AbsoluteMinMaxModel GetAbsoluteMinMaxByMeasureId(int measureId)
        {
            return SQLDatabase.GetAbsoluteMinMaxByMeasureId(measureId);
        }

        /// <summary>
        /// filename and deleteExiting pass through unchanged, so a null filename reaches
        /// SQLDBGeneric as null.
        /// </summary>
        public bool ExportMeasurement(int refID, string filename = null, bool deleteExiting = true)
        {
            return SQLDatabase.ExportMeasurement(refID, filename, deleteExiting);
        }

        public bool ImportMeasurement(string filename = null)
        {
            return SQLDatabase.ImportMeasurement(filename);
        }

        public bool ExportMeasurements(IEnumerable<int> refIDs, string filename = null)
        {
            return SQLDatabase.ExportMeasurements(refIDs, filename);
        }
        #endregion IModbusRepository
    }
}
