using ClientModels.Interfaces;
using ClientModels.Models;
using CommandCommunication.Interface;
using DadexModels.Model;
using DatabaseClasses;
using MqttCommunication.Devices;
using MqttCommunication.Models;
using SELROVIA.Modbus.Devices;
using SELROVIA.Modbus.Models;
using VelvaNix.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace VelvaNix.ViewModel.Management
{
    /// <summary>
    /// Loads the saved measurements for MeasurementListViewModel: all of them, those of a site or
    /// of a customer's sites, or those assigned to no site. Every load first calls onInit, then
    /// onUpdate once per measurement (DADEX, Modbus, MQTT, each kind newest first), and ends with
    /// onUpdate(null). A cancelled load stops without that end mark.
    /// </summary>
    internal class MeasurementWrapper
    {
        /// <summary>
        /// Type IDs of the MeasurementDate blobs: DADEX, Modbus, Modbus GSM, MQTT.
        /// </summary>
        private static readonly int[] DateTypeIds =
        {
            (int)BlobContainer.ETypID.DADEXFX6xx, (int)BlobContainer.ETypID.ModbusFX6xx, (int)BlobContainer.ETypID.ModbusGsmFX6xx, 400
        };

        /// <summary>
        /// TableReferenceModel.TypeId of a measurement-to-site link (RefId1 site, RefId2 date blob).
        /// </summary>
        private const int SiteReference = 1;

        private readonly IDataRepository _repo = RepositoryAccess.Repo;

        public Task LoadMeasurements(Action onInit, Action<IMeasurementDateContainer> onUpdate, CancellationToken ct) =>
            Task.Run(() => Load(onInit, onUpdate, GetAllDateBlobs(), ct), ct);

        public void LoadMeasurementsForSite(Action onInit, Action<IMeasurementDateContainer> onUpdate, SiteModel site, CancellationToken ct) =>
            Load(onInit, onUpdate, GetDateBlobsOfSites(new[] { site.ID }), ct);

        public Task LoadMeasurementsForCustomer(Action onInit, Action<IMeasurementDateContainer> onUpdate, int customerId, CancellationToken ct) =>
            Task.Run(() => Load(onInit, onUpdate, GetDateBlobsOfSites(_repo.GetAllSitesForCustomer<SiteModel>(customerId, true).Select(site => site.ID)), ct), ct);

        public void LoadMeasurementsNotAssigned(Action onInit, Action<IMeasurementDateContainer> onUpdate, CancellationToken ct)
        {
            var all = GetAllDateBlobs().ToList();
            var assigned = new HashSet<int>(_repo.GetTableRefWithTypIDAndRef2s(SiteReference, all.Select(blob => blob.ID).ToArray(), true).Select(reference => reference.RefId2));
            Load(onInit, onUpdate, all.Where(blob => !assigned.Contains(blob.ID)), ct);
        }

        private IEnumerable<DBBlobModel> GetAllDateBlobs() =>
            DateTypeIds.SelectMany(typeId => _repo.GetBlobsWithTypID(typeId, true));

        private IEnumerable<DBBlobModel> GetDateBlobsOfSites(IEnumerable<int> siteIds)
        {
            var dateIds = new HashSet<int>(siteIds.SelectMany(siteId => _repo.GetTableRefWithTypIDAndRef1(SiteReference, siteId, true)).Select(reference => reference.RefId2));
            return GetAllDateBlobs().Where(blob => dateIds.Contains(blob.ID));
        }

        private void Load(Action onInit, Action<IMeasurementDateContainer> onUpdate, IEnumerable<DBBlobModel> dateBlobs, CancellationToken ct)
        {
            onInit?.Invoke();
            foreach (var blob in dateBlobs)
            {
                if (ct.IsCancellationRequested) return;
                var measurement = GetContainer(blob);
                if (measurement != null) onUpdate?.Invoke(measurement);
            }
            onUpdate?.Invoke(null);
        }

        /// <summary>
        /// The containers load their values from the repository themselves, without a wait cursor.
        /// </summary>
        private IMeasurementDateContainer GetContainer(DBBlobModel blob)
        {
            var repo = (ISelectedControlRepository)_repo;
            switch (blob.TypeId)
            {
                case (int)BlobContainer.ETypID.DADEXFX6xx:
                    return new MeasurementDateContainer(new DadexDate(_repo) { BlobModel = blob }, true);
                case (int)BlobContainer.ETypID.ModbusFX6xx:
                case (int)BlobContainer.ETypID.ModbusGsmFX6xx:
                    return new SavedModbusDevice(repo, new ModbusDate(_repo) { BlobModel = blob }, true);
                case 400:
                    return new SavedMqttDevice(repo, new MqttDate(_repo) { BlobModel = blob }, true);
                default:
                    return null;
            }
        }
    }
}
