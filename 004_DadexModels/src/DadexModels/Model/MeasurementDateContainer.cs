/*
 * Holds the stored data of one measurement. That data is its MeasurementDate record plus lazily
 * created models that read through one shared repository: measure control, device info, stored
 * program list, comment, image and TRGI info. Built from a MeasurementDate, it takes the
 * repository from that record and loads models keyed by the record's blob ID. It then resolves
 * program and fuel names from the device's XML resources or the stored list. Built from a
 * repository alone, it loads nothing. Property changes are announced through ObservableObject for
 * data binding.
 */
using DadexModels.Model.Commands;
using DatabaseClasses;
using ClientModels.Models.Measurement;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using System;
using GalaSoft.MvvmLight;
using ClientModels.Models;
using ClientModels.Interfaces;
using CommandCommunication.Interface;

namespace DadexModels.Model
{
    public class MeasurementDateContainer : ObservableObject, IMeasurementDateContainer
    {
        public const string InitSavedSelectedValuesGraph = "InitSavedSelectedValuesGraph";
        public const string InitLiveSelectedValuesGraph = "InitLiveSelectedValuesGraph";

        private MeasurementDate _measurementDate;
        private MeasureControl _measureControl;
        private DeviceInfoModel _deviceInfo;
        private MeasurementComment _comment;
        private bool _isSelected;

        private bool _busy;
        private MeasurementControl _measurementControl;
        private TrgiInfoModel _trgiInfo;

        public MeasurementDateContainer(ISelectedControlRepository repo)
        {
            Repo = repo;
        }

        public MeasurementDateContainer(MeasurementDate measurementDate, bool silent = false)
        {
            MeasurementDate = measurementDate;
            // The as-cast leaves Repo null when the date's repository does not implement
            // ISelectedControlRepository.
            Repo = (MeasurementDate.Repo) as ISelectedControlRepository;
            // A virtual call from the constructor, so a subclass override runs before the subclass
            // constructor body.
            LoadFromDataBase(silent);
        }

        public ISelectedControlRepository Repo { get; set; }
        /// <summary>
        /// Null when Repo does not also implement IBlobRepository.
        /// </summary>
        public IBlobRepository BlobRepo { get => Repo as IBlobRepository; }

        public MeasurementDate MeasurementDate
        {
            // Without an assigned date, a new DadexDate bound to Repo is created on first read.
            get { return _measurementDate ?? (_measurementDate = new DadexDate(Repo)); }
            set { Set(ref _measurementDate, value); }
        }

        public MeasureControl MeasureControl
        {
            get
            {
                if (_measureControl == null)
                {
                    _measureControl = new MeasureControl(Repo);
                    ConnectToOnConnectionError(_measureControl);
                }
                return _measureControl;
            }
            set { Set(ref _measureControl, value); }
        }
        public DeviceInfoModel DeviceInfo
        {
            get
            {
                if (_deviceInfo == null)
                {
                    _deviceInfo = new DeviceInfoModel(Address.DeviceInfo1, Repo);
                    ConnectToOnConnectionError(_deviceInfo);
                }
                return _deviceInfo;
            }
            set { Set(ref _deviceInfo, value); }
        }



        /// <summary>
        /// Comment of measurement
        /// </summary>
        public MeasurementComment Comment
        {
            get
            {
                // Recreated whenever the cached comment belongs to a different blob ID than the
                // current date, including on first read, so switching dates never returns a stale
                // comment.
                if (_comment?.ID != MeasurementDate.BlobModel.ID)
                {
                    _comment = new MeasurementComment(MeasurementDate);
                }
                return _comment;
            }
        }


        public MeasurementImage MeasureImage { get; set; }


        public string Info
        {
            get { return MeasureControl.MeasureProgramName; }
        }

        public string FuelName
        {
            get { return MeasureControl.FuelName; }
        }

        public int AvgPoints
        {
            get
            {
                // The explicit cast throws InvalidCastException if Repo does not implement
                // IClientRepository.
                return SettingsModel.GetInstance((IClientRepository)Repo).AvgPoints;
            }
        }
        public bool AvgPointsVisible
        {
            get
            {
                return SettingsModel.GetInstance((IClientRepository)Repo).AvgPointsAvailable;
            }
        }

        /// <summary>
        /// true if MeasurementDate is selected
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        private bool _isExpanded = true;
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(ref _isExpanded, value); }
        }

        /// <summary>
        /// true if object is busy (save, generate pdf...)
        /// </summary>
        public virtual bool IsBusy
        {
            get { return _busy; }
            set { Set(ref _busy, value); }
        }

        /// <summary>
        /// DataBaseModel of control
        /// </summary>
        public MeasurementControl MeasurementControl
        {
            // Read-only; created on first access with the current Repo.
            get { return _measurementControl ?? (_measurementControl = new MeasurementControl(Repo)); }
        }

        /// <summary>
        /// all data TRGI
        /// </summary>
        public TrgiInfoModel TrgiInfo
        {
            get { return _trgiInfo ?? (_trgiInfo = new TrgiInfoModel(MeasurementDate)); }
            set { Set(ref _trgiInfo, value); }
        }

        public virtual void LoadFromDataBase(bool silent = false)
        {
            // DeviceInfo must be loaded before UpdateControls, which picks the resource model by
            // the device's serial and country.
            MeasureControl.LoadFromRepo(MeasurementDate.BlobModel.ID, silent);
            DeviceInfo.LoadFromRepo(MeasurementDate.BlobModel.ID, silent);
            MeasurementControl.LoadFromRepo(MeasurementDate.BlobModel.ID, silent);

            // A program list stored with the measurement takes precedence over the device's XML
            // resources; UpdateControls applies the resource attributes to it first.
            UpdateControls(MeasurementControl.Controls?.XMLFields);
        }

        public void UpdateControls(Controls controls)
        {
            // Resources are looked up by the device's MIN serial and its country value as a
            // string.
            XmlResourceModel xmlResources = GetXmlResourceModel(DeviceInfo.DeviceInfo);
            // Resource attributes are written into the passed controls by reference.
            xmlResources.UpdateWithResourceControlAttributes(ref controls);
            // The stored program list is used when present; otherwise the device resources' own
            // control loader applies.
            IResourceLoader<Controls> controlLoader = (IResourceLoader<Controls>)MeasurementControl.Controls ?? xmlResources.ControlLoader;
            // Fuel names come from the resource loader for the fuel number the device reported.
            MeasureControl.SetNamesWith(controlLoader, xmlResources.FuelOrMediumLoader(MeasureControl.MeasureInfoFromDevice.FuelNumber));
        }

        private static XmlResourceModel GetXmlResourceModel(DeviceInfo32 deviceInfo)
        {
            DeviceInfo32 settings = deviceInfo;
            return XmlRessourceFactory.Instance.GetResourceModelForDevice(settings.MIN.Serial, $"{settings.Country}");
        }

        /// <summary>
        /// Each call adds one more subscription, so a model connected twice reports each error
        /// twice.
        /// </summary>
        protected void ConnectToOnConnectionError(DadexDataModel ddm)
        {
            ddm.ErrorOccurred += OnConnectionError;
        }

        public void SaveImage(ImageModel image)
        {
            // A null image is ignored. Otherwise the current MeasureImage is replaced and saved
            // under the current date's blob ID.
            if (image != null)
            {
                MeasureImage = new MeasurementImage(Repo) { Image = image };
                MeasureImage.SaveToRepo(true, MeasurementDate.BlobModel.ID);
            }
        }

        public void RefreshTrgi()
        {
            // Raised even though the instance is unchanged, so bindings re-read the refreshed TRGI
            // values.
            TrgiInfo.Refresh();
            RaisePropertyChanged(nameof(TrgiInfo));
        }
        /// <summary>
        /// No-op by default; receives every error raised by models connected through
        /// ConnectToOnConnectionError.
        /// </summary>
        protected virtual void OnConnectionError(Exception ex)
        {

        }
    }
}
