using ClientModels.Models;
using ClientModels.Models.Measurement;
using DadexModels.Model;
using DadexModels.Model.Commands;
using DatabaseClasses;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using VelvaNix.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelvaNix.Model
{
    /// <summary>
    /// Used for the handling of a measurement
    /// </summary>
    public class DataExchangeMeasurement : DataExchangeItem, IEquatable<DataExchangeMeasurement>
    {
        /// <summary>
        /// Injected loader. ReadMessInfo checks it first and uses the device's resource loader only
        /// when it lacks the measure program.
        /// </summary>
        private IResourceLoader<Controls> _controlLoader;


        public DataExchangeMeasurement()
        {

        }

        public DataExchangeMeasurement(SavedMeasurement sm, DeviceInfoModel deviceInfo, IResourceLoader<Controls> controlLoader)
        {
            Items = new ObservableCollection<Interface.IDataExchangeItem>();
            IsSelected = true;
            DeviceInfo = deviceInfo;
            Date = sm.Date;
            SiteID = sm.SiteRef;
            MeasId = 0;
            _controlLoader = controlLoader;

            // The call order matters. _controlLoader and DeviceInfo must be set before
            // ReadMessInfo, which reads both, and SetLabel reads the MessInfo that ReadMessInfo
            // creates.
            ReadMessInfo(((byte[])sm.MCI).ToList());
            SetLabel(Date);
            IsMeasurementOK = true;
        }

        public DataExchangeMeasurement(SavedMeasurementInfo mi, DeviceInfoModel deviceInfo, IResourceLoader<Controls> controlLoader)
        {
            Items = new ObservableCollection<Interface.IDataExchangeItem>();
            IsSelected = true;
            DeviceInfo = deviceInfo;
            Date = mi.Date;
            SiteID = mi.References.SiteRef;
            MeasId = mi.References.MeasurementRef;
            _controlLoader = controlLoader;

            ReadMessInfo(((byte[])mi.MCI).ToList());
            SetLabel(Date);
            IsMeasurementOK = true;
        }

        /// <summary>
        /// This is the only constructor that reads measure values and the directory. The other two
        /// leave MeasureValues and DirectoryWriter null, so NullCheck stays false until
        /// AddMeasureData is called.
        /// </summary>
        public DataExchangeMeasurement(GetMultiMeasurementByIndexCommand mi, DeviceInfoModel deviceInfo, IResourceLoader<Controls> controlLoader)
        {
            Items = new ObservableCollection<Interface.IDataExchangeItem>();
            IsSelected = true;
            DeviceInfo = deviceInfo;
            Date = mi.Date;
            SiteID = mi.Index;
            MeasId = mi.Index;
            _controlLoader = controlLoader;

            ReadMessInfo(((byte[])mi.MCI).ToList());
            SetLabel(Date);
            // Runs after SetLabel. The label depends only on Date and MessInfo.
            AddMeasureData(mi.MeasureData.ToList());
            IsMeasurementOK = true;
        }

        /// <summary>
        /// Gets or sets the date of the measurement
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Gets or sets the site ID of the measurement
        /// </summary>
        public uint SiteID { get; set; }

        /// <summary>
        /// Gets or sets the ID of the measurement
        /// </summary>
        public uint MeasId { get; set; }

        /// <summary>
        /// Gets or sets the measurement information of the measurement
        /// </summary>
        public MessInfoModel MessInfo { get; set; }

        /// <summary>
        /// Gets or sets the device information of the measurement
        /// </summary>
        public DeviceInfoModel DeviceInfo { get; set; }

        /// <summary>
        /// Gets or sets the measurement values of the measurement
        /// </summary>
        public AllMeasureValues MeasureValues { get; set; }

        /// <summary>
        /// Gets or sets the directory writer of the measurement
        /// </summary>
        public DataExchangeDirectoryWriter DirectoryWriter { get; set; }

        /// <summary>
        /// Gets or sets the measurement date - the acutal entity that is saved in the database and referenced to the sites
        /// </summary>
        public MeasurementDate MeasurementDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the measurement was processed without error
        /// </summary>
        public bool IsMeasurementOK { get; set; }

        /// <summary>
        /// Gets the XML resources for the device of the measurement
        /// </summary>
        protected XmlResourceModel _resources => XmlRessourceFactory.Instance.GetResourceModelForDevice(DeviceInfo.DeviceInfo.MIN.Serial, $"{DeviceInfo.DeviceInfo.Country}");

        /// <summary>
        /// Validates the submembers of the measurement for null references
        /// </summary>
        protected bool NullCheck => DeviceInfo != null && DirectoryWriter != null && MessInfo != null && MeasureValues != null;

        /// <summary>
        /// Sets the label of the measurement on import
        /// </summary>
        /// <param name="date">The date of the measurement</param>
        public virtual void SetLabel(DateTime date)
        {
            Label = $"{date}, {MessInfo.ProgramAndFuelName}";
        }

        /// <summary>
        /// Comparison for the given measurement IDs. First Measurement IDs are compared, then UnitID are compared
        /// </summary>
        /// <param name="id1">First MeasurementID</param>
        /// <param name="id2">Second MeasurementID</param>
        private static int CompareMeasurementIDs(MeasurementID32 id1, MeasurementID32 id2)
        {
            // Orders by MeasurementID first, then by UnitID. For example, (5,2) comes before
            // (5,3), which comes before (6,1).
            if (id1.MeasurementID == id2.MeasurementID)
            {
                return id1.UnitID.CompareTo(id2.UnitID);
            }
            else
            {
                return id1.MeasurementID.CompareTo(id2.MeasurementID);
            }
        }

        /// <summary>
        /// Adds all MeasurementIDs from Resources that are currently not contained in the measurement
        /// </summary>
        public void AddMissingMeasurementIDs(List<MeasurementID32> allMeasurementIDs)
        {
            // Add measurement IDS
            foreach (var mid in allMeasurementIDs)
            {
                // An ID counts as present only when both MeasurementID and UnitID match. The same
                // MeasurementID with another unit is added as a new entry.
                if (!DirectoryWriter.IDsToWrite.Any(item => (item.MeasurementID == mid.MeasurementID && item.UnitID == mid.UnitID)))
                {
                    DirectoryWriter.IDsToWrite.Add(mid);
                    var valueModel = AllMeasureValues.GetValueModel(Database.RepositoryAccess.Repo, mid, _resources.UnitLoader, _resources.MeasureLoader, (int)mid.UnitID);
                    // A missing measurement gets one NaN value at the measurement's Date, so it
                    // has a value like the read entries.
                    valueModel.AddValue(double.NaN, Date);
                    MeasureValues.Collection.Add(valueModel);
                }
            }

            // Sort IDs
            DirectoryWriter.IDsToWrite.Sort(new Comparison<MeasurementID32>((item1, item2) => CompareMeasurementIDs(item1, item2)));

            // Sort Measure Values
            var unsortedMeasurements = new List<MeasurementValueModel>(MeasureValues.Collection);
            // Both lists use the same comparison, so IDsToWrite and the value collection end up in
            // the same order.
            unsortedMeasurements.Sort(new Comparison<MeasurementValueModel>((item1, item2) => CompareMeasurementIDs(item1.MeasurementID, item2.MeasurementID)));
            // This assigns a new collection instance, so references to the old collection do not
            // see the sorted order.
            MeasureValues.Collection = new ObservableCollection<MeasurementValueModel>(unsortedMeasurements);
        }

        /// <summary>
        /// Only selected child items of type DataExchangeMeasurement are extended. Other items are
        /// left unchanged.
        /// </summary>
        protected void AddMissingMeasurementIDToItems(List<MeasurementID32> allMeasurementIDs)
        {
            foreach (var measurement in Items)
            {
                // Check if measurement is relevant
                if (!measurement.IsSelected)
                {
                    continue;
                }

                // Check if measurement is valid
                if (measurement is DataExchangeMeasurement)
                {
                    (measurement as DataExchangeMeasurement).AddMissingMeasurementIDs(allMeasurementIDs);
                }
            }
        }

        internal void AddMeasureData(List<byte> data)
        {
            // Values and directory are both read from the same byte list. Each reader gets the
            // whole list.
            ReadMeasureValues(data);
            ReadMeasureDirectory(data);
        }

        private void ReadMessInfo(List<byte> mciBytes)
        {
            MessInfo = new MessInfoModel(RepositoryAccess.Repo);
            MessInfo.OnBlobSuccess(mciBytes);

            // We can generally determine the proper measure loader with the defaut controlLoader.
            // But there are exceptions, such as the Device with S/N: 3210240430 and Country SW. 
            // This is why we are getting the control loader from the IMeasureValues.XXX to make sure it works with this device too.
            IResourceLoader<Controls> currentControlLoader;
            // The fallback depends on whether the device's measure program number appears in the
            // injected control loader.
            var doesControlNumberExist = _controlLoader.XMLFields.Control.Any(c => c.Number == MessInfo.MeasureInfoFromDevice.MeasureProgram);
            currentControlLoader = doesControlNumberExist == false ? _resources.ControlLoader : _controlLoader;

            MessInfo.SetNamesWith(currentControlLoader, _resources.FuelOrMediumLoader(MessInfo.MeasureInfoFromDevice.FuelNumber));
        }

        private void ReadMeasureValues(List<byte> data)
        {
            MeasureValues = new DataExchangeMeasureValues(RepositoryAccess.Repo, DeviceInfo);
            (MeasureValues as DataExchangeMeasureValues).ReadDataExchangeValues(data, Date);
        }

        private void ReadMeasureDirectory(List<byte> data)
        {
            DirectoryWriter = new DataExchangeDirectoryWriter(RepositoryAccess.Repo);
            DirectoryWriter.ReadDataExchangeValues(data);
        }

        /// <summary>
        /// MeasurementDate must already be saved, because every blob is keyed to
        /// MeasurementDate.BlobModel.ID.
        /// </summary>
        public List<DBBlobModel> GetBlobModels()
        {
            // Needs to be done because measurements and devices can currently have the same ID (SiteRef) and its measurements can be mixed-up
            DeviceInfo.ResetBlob();
            var retlist = new List<DBBlobModel>()
            {
                DeviceInfo.GetBlobModel(MeasurementDate.BlobModel.ID),
                DirectoryWriter.GetBlobModel(MeasurementDate.BlobModel.ID),
                MessInfo.GetBlobModel(MeasurementDate.BlobModel.ID)
            };

            // This is false when the loader or its controls are null or empty, and then no control
            // blob is added.
            if (_controlLoader?.XMLFields?.Control?.Count() > 0)
            {
                // Only the controls whose ValueID matches the selected measure are stored with the
                // measurement.
                var selectedControlModels = _controlLoader.XMLFields.Control.Where(c => c.ValueID == MessInfo.SelectedMeasureId);
                var test = new MeasurementControl(RepositoryAccess.Repo)
                {
                    Controls = new ControlsModel<Controls>(new Controls() { Control = selectedControlModels.ToArray() }) // if its available, add the controls for the configuration of tco and o3 to the blob
                };

                retlist.Add(test.GetBlobModel(MeasurementDate.BlobModel.ID));

            }

            return retlist;
        }

        public DBBlobModel GetSaveMeasureValuesBlob()
        {
            return MeasureValues.GetBlobModel(MeasurementDate.BlobModel.ID);
        }

        private List<DBBlobModel> GetBlobList()
        {
            // The measure values blob is always last, after device info, directory, mess info and
            // optional controls.
            var retlist = GetBlobModels();
            retlist.Add(GetSaveMeasureValuesBlob());
            return retlist;
        }

        /// <summary>
        /// Collects all blobs and tries to save them to Database
        /// </summary>
        public bool GetBlobs()
        {
            if (IsSelected)
            {
                if (NullCheck)
                {
                    // The date is saved first, because its generated ID is the parent ID for every
                    // blob in the list.
                    if (SaveMeasurementDate())
                    {
                        var blobList = GetBlobList();
                        var result = RepositoryAccess.Repo.SaveObjects(blobList);
                        // The result is true only when the saved count equals the number of blobs
                        // collected.
                        return (result == blobList.Count);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Collects all blobs and tries to save them to Database
        /// </summary>
        public bool GetCymemexBlobs()
        {
            if (IsSelected)
            {
                if (NullCheck)
                {
                    // Same flow as GetBlobs, but the parent record is a CymemexDadexDate.
                    if (SaveMeasurementCymemexDate())
                    {
                        var blobList = GetBlobList();
                        var result = RepositoryAccess.Repo.SaveObjects(blobList);
                        return (result == blobList.Count);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Saves the date needed to map the measurement to different sites
        /// </summary>
        public bool SaveMeasurementDate()
        {
            // Each call creates and saves a new date record. Calling it again replaces
            // MeasurementDate with another entity.
            MeasurementDate = new DadexDate(RepositoryAccess.Repo)
            {
                Date = Date
            };
            return MeasurementDate.SaveToRepo(true, 0);
        }

        /// <summary>
        /// Saves the date needed to map the measurement to different sites
        /// </summary>
        public bool SaveMeasurementCymemexDate()
        {
            MeasurementDate = new CymemexDadexDate(RepositoryAccess.Repo)
            {
                Date = Date
            };
            return MeasurementDate.SaveToRepo(true, 0);
        }

        /// <summary>
        /// Requires MeasurementDate to be saved already. Only the MessInfo result is returned;
        /// device info and directory results are discarded.
        /// </summary>
        public bool SaveInfos()
        {
            DeviceInfo.ResetBlob();
            DeviceInfo.SaveToRepo(true, MeasurementDate.BlobModel.ID);
            DirectoryWriter.SaveToRepo(true, MeasurementDate.BlobModel.ID);
            return MessInfo.SaveToRepo(true, MeasurementDate.BlobModel.ID);
        }

        /// <summary>
        /// Requires MeasurementDate to be saved already, for the parent ID.
        /// </summary>
        public bool SaveMeasureValues()
        {
            return MeasureValues.SaveToRepo(true, MeasurementDate.BlobModel.ID);
        }

        /// <summary>
        /// Saves all blobs and tries to save them to Database
        /// </summary>
        public override bool SaveToDB()
        {
            // Returns false without writing anything when the item is not selected or any member
            // is null.
            if (IsSelected && NullCheck)
            {
                if (SaveMeasurementDate())
                {
                    var blobList = GetBlobList();
                    var result = RepositoryAccess.Repo.SaveObjects(blobList);
                    return (result == blobList.Count);
                }
            }
            return false;
        }

        /// <summary>
        /// Saves all blobs and tries to save them to Database
        /// </summary>
        public bool SaveToCymemexDB()
        {
            if (IsSelected && NullCheck)
            {
                if (SaveMeasurementCymemexDate())
                {
                    var blobList = GetBlobList();
                    var result = RepositoryAccess.Repo.SaveObjects(blobList);
                    return (result == blobList.Count);
                }
            }
            return false;
        }

        /// <summary>
        /// Saves all blobs using SaveToDB and saves the site reference in MeasurementDate
        /// </summary>
        /// <param name="site">The site reference in which the measurement is done</param>
        public virtual bool SaveToDB(SiteModel site)
        {
            // The site link is written only after all blobs are saved. A null site still returns
            // true, leaving the measurement without a site.
            if (SaveToDB())
            {
                if (site != null)
                {
                    MeasurementDate.SaveSiteReference(site);
                }
                return true;
            }
            return false;
        }

        public bool Equals(DataExchangeMeasurement other)
        {
            // Equality uses site, fuel and measure program only. Two measurements that differ only
            // in Date are equal.
            return (SiteID == other.SiteID && 
                MessInfo?.MeasureInfoFromDevice.FuelNumber == other.MessInfo?.MeasureInfoFromDevice.FuelNumber &&
                MessInfo?.MeasureInfoFromDevice.MeasureProgram == other.MessInfo?.MeasureInfoFromDevice.MeasureProgram);
        }

        public override int GetHashCode()
        {
            // Uses the same three fields as Equals, so equal measurements hash alike.
            return (SiteID, MessInfo?.MeasureInfoFromDevice.FuelNumber, MessInfo?.MeasureInfoFromDevice.MeasureProgram).GetHashCode();
        }

        protected override void HandleCloned(DataExchangeItem clone)
        {
            base.HandleCloned(clone);

            var measure = ((DataExchangeMeasurement)clone);
            measure.Date = new DateTime(Date.Ticks);
            measure.MessInfo = MessInfo.Clone() as MessInfoModel;
            measure.DeviceInfo = DeviceInfo.Clone() as DeviceInfoModel;
            measure.MeasureValues = MeasureValues?.Clone() as DataExchangeMeasureValues;
            measure.DirectoryWriter = DirectoryWriter?.Clone() as DataExchangeDirectoryWriter;
            // MeasurementDate exists only after a save, so an unsaved measurement clones with it
            // null.
            if (MeasurementDate != null)
            {
                measure.MeasurementDate = MeasurementDate.Clone() as DadexDate;
            }
        }
    }
}
