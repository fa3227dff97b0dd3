/*
 * Defines the data-access contract that combines six repository interfaces and adds measurement
 * operations: control lookup by key, markers keyed by a measure-date string, min/max lookup by
 * measure id, file export and import, database backup, check and optimize, and deletions that
 * return an int.
 */
using ClientModels.Interfaces;
using ClientModels.Models;
using SELROVIA.Modbus.Interfaces;
using System.Collections.Generic;
using System;
using System.Threading.Tasks;
using CommandCommunication.Interface;
using DatabaseClasses;
using MqttCommunication.Interface;
using VelvaNix.Model;

namespace VelvaNix.Database
{
    public interface IDataRepository : IBlobRepository, IBaseRepository, IClientRepository, IModbusRepository, ISelectedControlRepository, IMqttRepository
    {
        ControlDBModel GetControlModelForKey(int idKey);

        IEnumerable<MarkerModel> GetMarkersForMeasDate(string measureDate);

        int SaveMarker(MarkerModel markerModel);

        int DeleteLastMarker(string measureDate, string marker);
        AbsoluteMinMaxModel GetAbsoluteMinMaxByMeasureId(int measureId);
        bool ExportMeasurement(int refID, string filename = null, bool deleteExiting = true);
        /// <summary>
        /// Batch export and import run asynchronously and accept an optional callback taking two
        /// ints; the filename may be omitted and defaults to null.
        /// </summary>
        Task<bool> ExportMeasurements(IEnumerable<int> refIDs, string filename = null, Action<int, int> updateCount = null);
        Task<bool> ImportMeasurement(string filename = null, Action<int, int> updateCount = null);
        void BackupDatabase(string destinationPath);
        Task<int> CheckDatabase(bool optimize);
        void Optimize();
        int DeleteAllCymemexMeasurements();
        int DeleteCymemexMeasurement(int id);
    }
}
