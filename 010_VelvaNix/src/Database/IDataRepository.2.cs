/*
 * Declares the data-access contract the application uses, combining five narrower repository
 * interfaces with marker, min/max lookup and measurement import/export members. SQLRepository
 * implements it.
 */
using ClientModels;
using CommandCommunication.Interface;
using SELROVIA.Modbus;
using DatabaseClasses;
using VelvaNix.Model;
using System.Collections.Generic;

namespace VelvaNix.DataBase
{
    public interface IDataRepository : IBlobRepository, IBaseRepository, IClientRepository, IModbusRepository, ISelectedControlRepository
    {
        ControlDBModel GetControlModelForKey(int idKey);

        IEnumerable<MarkerModel> GetMarkersForMeasDate(string measureDate);
        int SaveMarker(MarkerModel markerModel);
        int DeleteLastMarker(string measureDate, string marker);
        AbsoluteMinMaxModel GetAbsoluteMinMaxByMeasureId(int measureId);
        /// <summary>
        /// Default parameter values apply only to calls made through this interface type.
        /// SQLRepository declares the same defaults for direct calls.
        /// </summary>
        bool ExportMeasurement(int refID, string filename = null, bool deleteExiting = true);
        bool ExportMeasurements(IEnumerable<int> refIDs, string filename = null);
        bool ImportMeasurement(string filename = null);
    }
}
