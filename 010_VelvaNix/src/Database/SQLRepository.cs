/*
 * Puts one SQLDBGeneric instance behind several repository interfaces, mostly forwarding each call
 * unchanged. Many calls first set a busy UI state, either always or depending on a waitCursor or
 * silent flag. Several writes broadcast the affected object on the UI thread under the
 * "DataBaseUpdate" token so listeners can refresh. Blob deletion removes blobs that refer to the
 * blob before deleting the blob itself, and sums the counts. No state is kept here beyond the
 * database object created in the constructor.
 */
using CommandCommunication.Interface;
using CommandCommunication.SelectedControl;
using ClientModels.Interfaces;
using ClientModels.Models;
using DatabaseClasses;
using GalaSoft.MvvmLight.Messaging;
using MqttCommunication.Interface;
using MqttCommunication.Subscription;
using SELROVIA.Modbus.Interfaces;
using SELROVIA.Tools.Interfaces;
using VelvaNix.Helper;
using VelvaNix.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelvaNix.Database
{
    public class SQLRepository : IDataRepository, IBlobRepository, IBaseRepository, IClientRepository, IModbusRepository, ISelectedControlRepository, IMqttRepository
    {
        public SQLRepository()
        {
            SQLDatabase = new SQLDBGeneric();
        }

        /// <summary>
        /// The only backend; every data call in this class ends up here.
        /// </summary>
        private SQLDBGeneric SQLDatabase { get; set; }

        public List<TableName> GetArchivedTables()
        {
            List<TableName> result = SQLDatabase.GetAllDatabaseTables();

            // Keeps only tables whose Archiv value contains the substring "DBBlobModel2".
            // String.Contains is ordinal and case-sensitive.
            result = result.Where(x => x.Archiv.Contains("DBBlobModel2")).ToList();

            return result;
        }

        public int ExecuteQuery(String SQL)
        {
            return SQLDatabase.ExecuteQuery(SQL);
        }

        /// <summary>
        /// Dependents are deleted before the blob, and the counts are summed: if the backend
        /// reports 2 for references and 1 for the blob, the result is 3. silent only suppresses the
        /// update message, and waitCursor only controls the busy state.
        /// </summary>
        public int DeleteBlob( DBBlobModel blob, bool silent, bool waitCursor = true)
        {
            if (waitCursor) 
                UIHelper.SetBusyState();
            int result = 0;
            result += DeleteRefBlobs(blob);
            result += SQLDatabase.DeleteObject<DBBlobModel>(blob.ID);
            if (!silent)
            {
                SendMessage(blob);
            }
            return result;
        }

        /// <summary>
        /// Deletes only blobs whose reference ID equals this blob's ID; no recursion happens here.
        /// </summary>
        private int DeleteRefBlobs(DBBlobModel blob)
        {
            int result = 0;
            result += SQLDatabase.DeleteBlobsWithRefID(blob.ID);
            return result;
        }

        #region IDataRepository
        /// <summary>
        /// Unlike DeleteBlob, this always sets the busy state and always broadcasts, with the
        /// deleted object as the payload; the backend deletes by ID only.
        /// </summary>
        public int DeleteObject<T>(T obj) where T : IDBObject
        {
            UIHelper.SetBusyState();
            int result = SQLDatabase.DeleteObject<T>(obj.ID);
            SendMessage(obj);
            return result;
        }
        public IEnumerable<T> GetAllObjects<T>(bool waitCursor) where T : new()
        {
            if (waitCursor) UIHelper.SetBusyState();
            return SQLDatabase.GetAllObjects<T>();
        }
        /// <summary>
        /// silent is the inverse of the waitCursor flag used elsewhere: true skips the busy state.
        /// </summary>
        public IEnumerable<T> GetAllSitesForCustomer<T>(int customerID, bool silent = false) where T : SiteModel, new()
        {
            if (!silent) UIHelper.SetBusyState();
            return SQLDatabase.GetAllSitesForCustomer<T>(customerID);
        }

        public IEnumerable<T> GetSelectedSites<T>() where T : SiteModel, new()
        {
            UIHelper.SetBusyState();
            return SQLDatabase.GetSelectedSites<T>();
        }

        /// <summary>
        /// Like GetAllObjects, the returned sequence comes from the backend as is.
        /// </summary>
        public IEnumerable<DBBlobModel> GetBlobsWithRefID(int refID, bool waitCursor = true)
        {
            if (waitCursor) UIHelper.SetBusyState();
            return SQLDatabase.GetObjectsWithRefID<DBBlobModel>(refID);
        }
        public IEnumerable<DBBlobModel> GetBlobsWithTypID(int typID, bool silent = false)
        {
            if (!silent) UIHelper.SetBusyState();
            return SQLDatabase.GetObjectsWithTypID<DBBlobModel>(typID);
        }
        public IEnumerable<DBBlobModel> GetBlobsWithTypIDAndRefID(int typID, int refID, bool silent = false)
        {
            if (!silent) UIHelper.SetBusyState();
            return SQLDatabase.GetObjectsWithTypIDAndRefID<DBBlobModel>(typID, refID);
        }

        public T GetObjectWithID<T>(int id, bool silent = false) where T : class, IDBObject, new()
        {
            if (!silent) UIHelper.SetBusyState();
            return SQLDatabase.GetObjectWithID<T>(id);
        }
        public IEnumerable<TableReferenceModel> GetTableRefWithTypIDAndRef1(int typID, int ref1, bool silent = false)
        {
            if (!silent) UIHelper.SetBusyState();
            return SQLDatabase.GetTableRefWithTypIDAndRef1<TableReferenceModel>(typID, ref1);
        }

        public IEnumerable<TableReferenceModel> GetTableRefWithTypIDAndRef2(int typID, int ref2, bool silent = false)
        {
            if (!silent) UIHelper.SetBusyState();
            return SQLDatabase.GetTableRefWithTypIDAndRef2<TableReferenceModel>(typID, ref2);
        }

        /// <summary>
        /// All matching references for the given ref2 values are fetched in one backend call.
        /// </summary>
        public IEnumerable<TableReferenceModel> GetTableRefWithTypIDAndRef2s(int typID, int[] ref2s, bool silent = false)
        {
            if (!silent) UIHelper.SetBusyState();
            return SQLDatabase.GetTableRefWithTypIDAndRef2s<TableReferenceModel>(typID, ref2s);
        }

        /// <summary>
        /// Any exception is passed on to the caller. The message is sent only after the save
        /// succeeds.
        /// </summary>
        public int SaveObject<T>(T obj, bool waitCursor, bool silent) where T : IDBObject
        {
            if (waitCursor) UIHelper.SetBusyState();
            int result = SQLDatabase.SaveObject<T>(obj);
            if (!silent)
            {
                SendMessage(obj);
            }
            return result;
        }
        /// <summary>
        /// A batch sends one message carrying only the last object. objs may be enumerated more
        /// than once. With an empty sequence no message is sent.
        /// </summary>
        public int SaveObjects<T>(IEnumerable<T> objs, bool waitCursor, bool silent) where T : IDBObject
        {
            if (waitCursor) UIHelper.SetBusyState();
            int result = SQLDatabase.SaveObjects(objs);
            if (!silent && objs.Any())
            {
                SendMessage(objs.Last<T>());
            }
            return result;
        }

        /// <summary>
        /// CheckBeginInvokeOnUI runs the send immediately on the UI thread, or queues it there
        /// otherwise, and needs DispatcherHelper to have been initialised. The message type is the
        /// inferred T, so receivers must register for that exact type and token.
        /// </summary>
        protected static void SendMessage<T>(T obj)
        {
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            Messenger.Default.Send(obj, "DataBaseUpdate"));
        }
        #endregion

        #region ISelectedControlRepository
        /// <summary>
        /// Returns SettingControlModel rows despite the TableRef name.
        /// </summary>
        public IEnumerable<SettingControlModel> GetTableRefWithTypIDAndIdentifier(int typID, int identifier)
        {
            UIHelper.SetBusyState();
            return SQLDatabase.GetTableRefWithTypIDAndIdentifier<SettingControlModel>(typID, identifier);
        }
        #endregion

        #region IClientRepository implementation

        /// <summary>
        /// Sends no update message, unlike DeleteObject, so listeners are not told about the
        /// removal.
        /// </summary>
        public int DeleteAll<T>()
        {
            UIHelper.SetBusyState();
            return SQLDatabase.DeleteAll<T>();
        }
        /// <summary>
        /// The importers call these number getters once per CSV row, before that row is saved.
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

        #endregion

        /// <summary>
        /// From here on, calls are forwarded without the busy state or update messages, except
        /// SaveMarker.
        /// </summary>
        public ControlDBModel GetControlModelForKey(int idKey)
        {
            return SQLDatabase.GetControlModelForKey(idKey);
        }

        public void InitDatabase()
        {
            SQLDatabase.InitDatabase();
        }
        public void CloseDatabase()
        {
            SQLDatabase.CloseDatabase();
        }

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
        /// Goes through SaveObject with no busy state but with an update message for the marker.
        /// </summary>
        public int SaveMarker(MarkerModel markerModel)
        {
            return SaveObject<MarkerModel>(markerModel, false, false);
        }

        /// <summary>
        /// Unlike SaveMarker, deleting a marker sends no update message.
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
        /// Optional arguments, null included, are forwarded as given, and their handling is left to
        /// the backend.
        /// </summary>
        public bool ExportMeasurement(int refID, string filename = null, bool deleteExiting = true)
        {
            return SQLDatabase.ExportMeasurement(refID, filename, deleteExiting);
        }
        /// <summary>
        /// The backend's task is returned without awaiting it, so errors surface when the caller
        /// awaits it.
        /// </summary>
        public Task<bool> ImportMeasurement(string filename = null, Action<int, int> updateCount = null)
        {
            return SQLDatabase.ImportMeasurement(filename, updateCount);
        }

        public Task<bool> ExportMeasurements(IEnumerable<int> refIDs, string filename = null, Action<int, int> updateCount = null)
        {
            return SQLDatabase.ExportMeasurements(refIDs, filename, updateCount);
        }


        public void BackupDatabase(string destinationPath)
        {
            SQLDatabase.BackupDatabase(destinationPath);
        }

        public IEnumerable<MqttSubscriptionItem> GetSubscriptionsByID(int id)
        {
            return SQLDatabase.GetSubscriptionsByID(id);
        }

        public bool SaveSubscription(MqttSubscriptionItem subscriptionItem)
        {
            return SQLDatabase.SaveSubscription(subscriptionItem);
        }

        public bool DeleteSubscription(MqttSubscriptionItem subscriptionItem)
        {
            return SQLDatabase.DeleteSubscription(subscriptionItem);
        }

        public Task<int> CheckDatabase(bool optimize)
        {
            return SQLDatabase.CheckDatabase(optimize);
        }

        public void Optimize()
        {
            SQLDatabase.Optimize();
        }

        /// <summary>
        /// Selects blobs of type ID 100 with silent true and deletes each with silent true and
        /// waitCursor false, so no busy state or messages occur. The summed counts are returned,
        /// which is 0 when nothing matches.
        /// </summary>
        public int DeleteAllCymemexMeasurements()
        {
            IEnumerable<DBBlobModel> cymemexBlobs = GetBlobsWithTypID(100, true);
            int result = 0;
            foreach (DBBlobModel blob in cymemexBlobs)
            {
                result += DeleteBlob(blob, true, false);
            }
            return result;
        }

        public int DeleteCymemexMeasurement(int id)
        {
            // Filters in memory after loading all type-100 blobs. A blob with this ID but another
            // type is left alone, and an ID that matches nothing returns 0.
            IEnumerable<DBBlobModel> cymemexBlobs = GetBlobsWithTypID(100, true).Where(blob => blob.ID == id);
            int result = 0;
            foreach (DBBlobModel blob in cymemexBlobs)
            {
                result += DeleteBlob(blob, true, false);
            }
            return result;
        }
    }
}
