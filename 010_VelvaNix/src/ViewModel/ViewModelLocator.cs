/*
 * Builds the MvvmLight SimpleIoc registrations for the application's view models and hands the
 * registered instances out through getters on ViewModelLocator. The static constructor runs once,
 * before the class is first used. It initializes the Draft, Time and Temperature conversions and
 * registers the translation and MQTT services. It then registers view models in three ways:
 * plainly, by key, or through factories that pass the key to the constructor, choosing some of
 * them by CymemexHelper.Type and CymemexHelper.IsValid. The internal Register...Views methods add
 * the Cymemex types later, and the getters for those types work only after one of those methods
 * has run. State is shared through SimpleIoc.Default and the static token strings; Cleanup empties
 * the container and PrepareCleanup broadcasts a ShutDownMessage.
 */
using GalaSoft.MvvmLight.Ioc;
using VelvaNix.Docx2PDF;
using VelvaNix.Helper;
using VelvaNix.Message;
using static VelvaNix.Model.Conversions;
using VelvaNix.Properties;
using VelvaNix.ViewModel.Common;
using VelvaNix.ViewModel.DataExchange;
using VelvaNix.ViewModel.Dadex;
using VelvaNix.ViewModel.Management;
using VelvaNix.ViewModel.Modbus;
using VelvaNix.ViewModel.Mqtt;
using VelvaNix.ViewModel.Settings;
using VelvaNix.ViewModel.SubViewModel;
using VelvaNix.ViewModel.Cymemex.Exchange;
using VelvaNix.ViewModel.Windows;
using System;
using VelvaNix.Service;
using MqttCommunication.Service;
using SELROVIA.Modbus.Devices;
using MqttCommunication.Devices;
using GalaSoft.MvvmLight.Messaging;
using CymemexAddExtrasViewModel = VelvaNix.ViewModel.Cymemex.Dadex.CymemexAddExtrasViewModel;
using CymemexExtrasLiveViewModel = VelvaNix.ViewModel.Cymemex.Dadex.CymemexExtrasLiveViewModel;
using CymemexLiveGeneralViewModel = VelvaNix.ViewModel.Cymemex.Dadex.LiveGeneralViewModel;
using CymemexLiveMeasurementViewModel = VelvaNix.ViewModel.Cymemex.Dadex.LiveMeasurementViewModel;
using CymemexCustomerListViewModel = VelvaNix.ViewModel.Cymemex.Management.CustomerListViewModel;
using CymemexSelectSiteViewModel = VelvaNix.ViewModel.Cymemex.Management.SelectSiteViewModel;
using CymemexSelectedSiteViewModel = VelvaNix.ViewModel.Cymemex.Management.SelectedSiteViewModel;

namespace VelvaNix.ViewModel
{
    /// <summary>
    /// Each getter asks SimpleIoc.Default for its type, with a key where one is given. The
    /// container keeps one instance per type and key, so reading a property twice yields the same
    /// object. When that type and key have no registration, the getter throws rather than returning
    /// null. So the registrations in the static constructor and the Register...Views methods decide
    /// which getters can be read.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// These strings serve both as SimpleIoc keys and as constructor arguments in the factories
        /// below. A getter reads its key field on every call, but the registrations took the value
        /// when the static constructor ran. The keyed fields therefore have to keep their values,
        /// or getters and registrations would use different keys.
        /// </summary>
        public static string ManagmentToken = @"Managment";
        public static string SiteSelectionToken = @"SiteSelection";
        public static string SiteToInstrumentToken = @"SiteToInstrumentToken";
        public static string CustomerSelectionToken = @"CustomerSelectionToken";
        public static string ShowCustomerSelection = @"ShowCustomerSelection";
        public static string ShowWindowEditAddress = @"ShowWindowEditAddress";
        public static string ShowWindowEmployee = @"ShowWindowEmployee";
        public static string ShowWindowCSVImport = @"ShowWindowCSVImport";
        public static string ReloadMeasurements = @"ReloadMeasurements";
        public static string LoadMeasurements = @"LoadMeasurements";
        public static string LoadNotAssignedMeasurements = @"LoadNotAssignedMeasurements";
        public static string ReloadSites = @"ReloadSites";
        public static string LoadNotAssignedSites = @"LoadNotAssignedSites";
        public static string DeleteAllCustomers = @"DeleteAllCustomers";
        public static string DeleteAllSites = @"DeleteAllSites";
        public static string CloseWindow = @"CloseWindow";
        public static string CloseSecondWindow = @"CloseSecondWindow";
        public static string GoBackToken = @"GoBackToken";
        public static string ConfirmMeasurementToken = @"ConfirmMeasurementToken";
        public static string LicenseWindowToken = @"LicenseWindowToken";
        public static string ModbusValueSettingsToken = @"ModbusValueSettingsToken";
        public static string SavedModbusValueSettingsToken = @"SavedModbusValueSettingsToken";
        public static string ShowWindowNewModbusConnection = @"ShowWindowNewModbusConnection";
        public static string MqttValueSettingsToken = @"MqttValueSettingsToken";
        public static string SavedMqttValueSettingsToken = @"SavedMqttValueSettingsToken";
        public static string ShowWindowNewMqttConnection = @"ShowWindowNewMqttConnection";
        public static string ValueSettingsActionToken = @"ValueSettingsActionToken";
        public static string ValueSettingsToken = @"ValueSettingsToken";
        public static string SavedValueSettingsToken = @"SavedValueSettingsToken";
        public static string LiveSelectedValuesTable = @"LiveSelectedValuesTable";
        public static string SavedSelectedValuesTable = @"SavedSelectedValuesTable";
        public static string UpdateLiveSelectedValuesGraph = @"UpdateLiveSelectedValuesGraph";
        public static string UpdateSavedSelectedValuesGraph = @"UpdateSavedSelectedValuesGraph";
        public static string MyDataTemplateSelector = @"MyDataTemplateSelector";
        public static string BackupOnCloseToken = @"BackupOnCloseToken";
        public static string DeleteOnDeviceFinished = @"DeleteOnDeviceFinished";
        public static string ToggleBusy = @"ToggleBusy";
        /// <summary>
        /// Stays null until IsCymemexSingleStart is first read, so null here means LiveMeasurement
        /// has not yet settled which type it resolves.
        /// </summary>
        private static bool? _isCymemexSingleStart;

        /// <summary>
        /// View models registered with true are constructed during this constructor, in the order
        /// listed. Those without it wait for the first read of their getter.
        /// </summary>
        static ViewModelLocator()
        {
            // The three conversion initializers run before any registration. They have therefore
            // finished before the first view model that this constructor builds immediately is
            // created.
            Draft.Init();
            Time.Init();
            Temperature.Init();

            // Both services are registered ahead of every view model, so they are already in the
            // container when SimpleIoc builds the first view model and resolves its constructor
            // parameters.
            SimpleIoc.Default.Register<Tools.Interfaces.ITranslate, TranslateService>();
            SimpleIoc.Default.Register<MqttClientService>();

            // Keyed factory registrations work like this: the factory runs on the first read of
            // the type under that key, or during this call when the third argument is true. The
            // instance it returns is kept under the key. For example,
            // GetManagmentManagmentViewModel runs only on the first read of Managment.
            SimpleIoc.Default.Register(GetManagmentManagmentViewModel, ManagmentToken);
            SimpleIoc.Default.Register(GetManagmentCustomerListViewModel, ManagmentToken);
            SimpleIoc.Default.Register(GetManagmentCustomerViewModel, ManagmentToken, true);
            SimpleIoc.Default.Register(GetManagmentSiteListViewModel, ManagmentToken);
            SimpleIoc.Default.Register(GetManagmentSiteViewModel, ManagmentToken, true);
            SimpleIoc.Default.Register(GetManagmentMeasurementListViewModel, ManagmentToken);
            // CustomerListViewModel is registered under three keys: ManagmentToken,
            // SiteSelectionToken and SiteToInstrumentToken. That gives three separate instances,
            // each constructed with the token of its own key. CustomerList,
            // CustomerListSiteSelection and CustomerListToInstrument read them in that order.
            SimpleIoc.Default.Register(GetSiteSelectionCustomerListViewModel, SiteSelectionToken);
            SimpleIoc.Default.Register(GetSiteToInstrumentCustomerListViewModel, SiteToInstrumentToken);
            SimpleIoc.Default.Register(GetCustomerSelectionCustomerListViewModel, CustomerSelectionToken);
            // SelectSiteViewModel follows the same pattern with two keys. The SiteSelectionToken
            // instance is built here; the SiteToInstrumentToken instance is built on the first
            // read of SiteToInstrument.
            SimpleIoc.Default.Register(GetSelectSiteViewModel, SiteSelectionToken, true);
            SimpleIoc.Default.Register(GetSiteToInstrumentViewModel, SiteToInstrumentToken);
            SimpleIoc.Default.Register(GetSiteToInstrumentListViewModel, SiteToInstrumentToken, true);
            // A second MeasurementListViewModel, keyed by and constructed with SiteSelectionToken.
            // It is separate from the ManagmentToken instance that MeasurementList returns.
            SimpleIoc.Default.Register(GetMeasurementSelectionSiteListViewModel, SiteSelectionToken);
            // Unkeyed registrations like this let SimpleIoc construct the type itself. With no
            // true argument, construction waits for the first GetInstance.
            SimpleIoc.Default.Register<EditAddressViewModel>();
            SimpleIoc.Default.Register<EmployeeViewModel>();

            // In this group, LiveTable, DeviceList, NavigationBar, ConfirmBackupWindowModel,
            // License and GetFullVersion are created lazily. Every other registration here passes
            // true and is constructed right now.
            SimpleIoc.Default.Register<LiveTableViewModel>();
            SimpleIoc.Default.Register<SelectItemListViewModel>(true);
            SimpleIoc.Default.Register<SelectControlListViewModel>(true);
            SimpleIoc.Default.Register<DeviceListViewModel>();
            SimpleIoc.Default.Register<ValueSettingViewModel>(true);
            SimpleIoc.Default.Register<NavigationBarViewModel>();
            SimpleIoc.Default.Register<TableValueSelectionViewModel>(true);
            SimpleIoc.Default.Register<GraphValueSelectionViewModel>(true);
            SimpleIoc.Default.Register<ConfirmMeasurementViewModel>(true);
            SimpleIoc.Default.Register<CSVExportViewModel>(true);
            SimpleIoc.Default.Register<PDFExportViewModel>(true);
            SimpleIoc.Default.Register<CSVImportSelectionViewModel>(true);
            SimpleIoc.Default.Register<CSVImportGeneralViewModel>(true);
            SimpleIoc.Default.Register<CSVImportViewModel>(true);
            SimpleIoc.Default.Register<CSVImportFileViewModel>(true);
            // The four info view models are built now under ManagmentToken, each by a factory that
            // passes ManagmentToken to its constructor. SiteInfo, EmployeeInfo, CustomerInfo and
            // ImageInfo read them with that same key.
            SimpleIoc.Default.Register(GetSiteInfoView, ManagmentToken, true);
            SimpleIoc.Default.Register(GetEmployeeInfo, ManagmentToken, true);
            SimpleIoc.Default.Register(GetCustomerInfoView, ManagmentToken, true);
            SimpleIoc.Default.Register(GetImageInfoView, ManagmentToken, true);
            SimpleIoc.Default.Register<ConfirmBackupWindowModel>();
            SimpleIoc.Default.Register<DeleteOnDeviceViewModel>(true);
            SimpleIoc.Default.Register<LicenseViewModel>();
            SimpleIoc.Default.Register<GetFullVersionViewModel>();
            SimpleIoc.Default.Register<StatisticsViewModel>(true);
            SimpleIoc.Default.Register<TrgiInfoViewModel>(true);

            // In single-start mode LiveMeasurementViewModel stays unregistered. LiveMeasurement
            // then serves the Cymemex type, which only RegisterSingleStartViews registers.
            if (CymemexHelper.Type != CymemexState.SingleStart)
            {
                // Lazy, so a LiveMeasurementViewModel exists only after LiveMeasurement has been
                // read outside single-start mode.
                SimpleIoc.Default.Register<LiveMeasurementViewModel>();
            }
            else
            {
                // CymemexAddExtrasViewModel is registered nowhere else in this class, so reading
                // CymemexAddExtras outside single-start mode throws.
                SimpleIoc.Default.Register<CymemexAddExtrasViewModel>(true);
            }

            // These registrations, and the second IsValid block further down, happen only when
            // CymemexHelper.IsValid is false. Otherwise LiveView, SavedGeneral, SavedMeasurement,
            // SavedTable, SavedGraph, DataExchange, DataExchangeToDevice, DataExchangeGeneral and
            // SelectEmployee throw ActivationException when read.
            if (!CymemexHelper.IsValid)
            {
                SimpleIoc.Default.Register<LiveGeneralViewModel>(true);
                SimpleIoc.Default.Register<SavedGeneralViewModel>(true);
                SimpleIoc.Default.Register<SavedMeasurementViewModel>();
                SimpleIoc.Default.Register<SavedTableViewModel>();
                SimpleIoc.Default.Register<SavedGraphViewModel>(true);
            }

            // From LiveGraphViewModel through MqttPublishViewModel, every registration passes true
            // and none depends on CymemexHelper. All of them are therefore constructed in this
            // static constructor, whatever the mode.
            SimpleIoc.Default.Register<LiveGraphViewModel>(true);
            // ModbusGeneralViewModel<BaseLiveModbusDevice> and
            // ModbusGeneralViewModel<BaseSavedModbusDevice> are distinct closed generic types,
            // each with its own key and factory. ModbusGeneral and SavedModbusGeneral must pass
            // the same type argument and key as these registrations, or they throw.
            SimpleIoc.Default.Register(GetModbusGeneralViewModel, ModbusValueSettingsToken, true);
            SimpleIoc.Default.Register<ModbusMeasurementViewModel>(true);
            SimpleIoc.Default.Register<LiveModbusGraphViewModel>(true);
            SimpleIoc.Default.Register(GetSavedModbusGeneralViewModel, SavedModbusValueSettingsToken, true);
            // The saved Modbus measurement and graph view models are keyed by ManagmentToken and
            // receive it in their constructors, like the management view models above.
            SimpleIoc.Default.Register(GetSavedModbusMeasurementViewModel, ManagmentToken, true);
            SimpleIoc.Default.Register(GetSavedModbusGraphViewModel, ManagmentToken, true);
            SimpleIoc.Default.Register<NewModbusSettingsViewModel>(true);
            SimpleIoc.Default.Register<SelectedModbusSettingsViewModel>(true);
            // The MQTT block mirrors the Modbus one. The live and saved MqttGeneralViewModel
            // instances differ by type argument and key, and the saved measurement and graph view
            // models use ManagmentToken.
            SimpleIoc.Default.Register(GetMqttGeneralViewModel, MqttValueSettingsToken, true);
            SimpleIoc.Default.Register<MqttMeasurementViewModel>(true);
            SimpleIoc.Default.Register<LiveMqttGraphViewModel>(true);
            SimpleIoc.Default.Register(GetSavedMqttGeneralViewModel, SavedMqttValueSettingsToken, true);
            SimpleIoc.Default.Register(GetSavedMqttMeasurementViewModel, ManagmentToken, true);
            SimpleIoc.Default.Register(GetSavedMqttGraphViewModel, ManagmentToken, true);
            SimpleIoc.Default.Register<NewMqttSettingsViewModel>(true);
            SimpleIoc.Default.Register<SelectedMqttSettingsViewModel>(true);
            SimpleIoc.Default.Register<MqttSubscriptionsViewModel>(true);
            SimpleIoc.Default.Register<MqttPublishViewModel>(true);

            if (!CymemexHelper.IsValid)
            {
                SimpleIoc.Default.Register<DataExchangeFromDeviceViewModel>(true);
                SimpleIoc.Default.Register<DataExchangeToDeviceViewModel>(true);
                SimpleIoc.Default.Register<DataExchangeGeneralViewModel>();
                SimpleIoc.Default.Register<SelectEmployeeViewModel>(true);
            }

            // Registered in every mode. AppSettings, SelectArchive and Marker are constructed
            // here; Counter and PlaceholderSelection are constructed on first read.
            SimpleIoc.Default.Register<AppSettingsViewModel>(true);
            SimpleIoc.Default.Register<CounterViewModel>();
            SimpleIoc.Default.Register<PlaceholderSelectionViewModel>();
            SimpleIoc.Default.Register<SelectArchiveViewModel>(true);
            SimpleIoc.Default.Register<MarkerViewModel>(true);
            // FirstRun is read before it is cleared, so ReadSettingsFromINI receives true only on
            // a launch where the stored setting is still true. For example, a first launch passes
            // true and then stores false, and later launches pass false.
            PDFHelpers.ReadSettingsFromINI(Properties.Settings.Default.FirstRun);
            Properties.Settings.Default.FirstRun = false;
            // Save persists the cleared flag, so the change carries over to the next start of the
            // program.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Reads CymemexHelper.Type only once and caches the answer, so LiveMeasurement keeps its first
        /// result for the life of the process.
        /// </summary>
        private static bool IsCymemexSingleStart
        {
            get
            {
                // The static constructor checks CymemexHelper.Type on its own. LiveMeasurement
                // finds a registered type only when that check and this cached answer agree.
                if (_isCymemexSingleStart == null)
                {
                    // Example: if Type is SingleStart on the first read, true is stored here.
                    // LiveMeasurement then keeps resolving CymemexLiveMeasurementViewModel even if
                    // Type reports something else later.
                    _isCymemexSingleStart = CymemexHelper.Type == CymemexState.SingleStart;
                }

                return _isCymemexSingleStart.Value;
            }
        }

        /// <summary>
        /// Returns the instance constructed near the end of the static constructor, because
        /// MarkerViewModel was registered with true.
        /// </summary>
        public MarkerViewModel MarkerVM
        {
            get { return SimpleIoc.Default.GetInstance<MarkerViewModel>(); }
        }

        public SelectArchiveViewModel SelectArchiveVM
        {
            get { return SimpleIoc.Default.GetInstance<SelectArchiveViewModel>(); }
        }

        public TrgiInfoViewModel TrgiInfo
        {
            get { return SimpleIoc.Default.GetInstance<TrgiInfoViewModel>(); }
        }

        public PlaceholderSelectionViewModel PlaceholderSelection
        {
            get { return SimpleIoc.Default.GetInstance<PlaceholderSelectionViewModel>(); }
        }

        public CounterViewModel Counter
        {
            get { return SimpleIoc.Default.GetInstance<CounterViewModel>(); }
        }

        public StatisticsViewModel Statistics
        {
            get { return SimpleIoc.Default.GetInstance<StatisticsViewModel>(); }
        }

        public GetFullVersionViewModel GetFullVersion
        {
            get { return SimpleIoc.Default.GetInstance<GetFullVersionViewModel>(); }
        }

        public NavigationBarViewModel Navigationbar
        {
            get { return SimpleIoc.Default.GetInstance<NavigationBarViewModel>(); }
        }

        public ConfirmMeasurementViewModel ConfirmMeasurement
        {
            get { return SimpleIoc.Default.GetInstance<ConfirmMeasurementViewModel>(); }
        }

        public ConfirmBackupWindowModel ConfirmBackup
        {
            get { return SimpleIoc.Default.GetInstance<ConfirmBackupWindowModel>(); }
        }

        public EmployeeViewModel Employees
        {
            get { return SimpleIoc.Default.GetInstance<EmployeeViewModel>(); }
        }

        public DeleteOnDeviceViewModel DeleteOnDevice
        {
            get { return SimpleIoc.Default.GetInstance<DeleteOnDeviceViewModel>(); }
        }

        public LicenseViewModel License
        {
            get { return SimpleIoc.Default.GetInstance<LicenseViewModel>(); }
        }

        /// <summary>
        /// Read with ManagmentToken, the key its factory was registered under; an unkeyed
        /// GetInstance&lt;ManagmentViewModel&gt;() would not reach that registration.
        /// </summary>
        public ManagmentViewModel Managment
        {
            get { return SimpleIoc.Default.GetInstance<ManagmentViewModel>(ManagmentToken); }
        }

        public CustomerViewModel Customer
        {
            get { return SimpleIoc.Default.GetInstance<CustomerViewModel>(ManagmentToken); }
        }

        public SiteListViewModel SiteList
        {
            get { return SimpleIoc.Default.GetInstance<SiteListViewModel>(ManagmentToken); }
        }

        public CustomerListViewModel CustomerList
        {
            get { return SimpleIoc.Default.GetInstance<CustomerListViewModel>(ManagmentToken); }
        }

        /// <summary>
        /// Same type as CustomerList, but this is the SiteSelectionToken instance, so its state is
        /// kept apart from the management list's object.
        /// </summary>
        public CustomerListViewModel CustomerListSiteSelection
        {
            get { return SimpleIoc.Default.GetInstance<CustomerListViewModel>(SiteSelectionToken); }
        }

        public CustomerListViewModel CustomerListToInstrument
        {
            get { return SimpleIoc.Default.GetInstance<CustomerListViewModel>(SiteToInstrumentToken); }
        }

        /// <summary>
        /// SelectCustomerListViewModel is registered only under CustomerSelectionToken, and
        /// GetCustomerSelectionCustomerListViewModel constructs it with that token.
        /// </summary>
        public SelectCustomerListViewModel CustomerListCustomerSelection
        {
            get { return SimpleIoc.Default.GetInstance<SelectCustomerListViewModel>(CustomerSelectionToken); }
        }

        public SelectSiteViewModel SelectSite
        {
            get { return SimpleIoc.Default.GetInstance<SelectSiteViewModel>(SiteSelectionToken); }
        }

        /// <summary>
        /// Same type as SelectSite, but under SiteToInstrumentToken. CymemexSiteToInstrument below
        /// resolves a different type under that same key.
        /// </summary>
        public SelectSiteViewModel SiteToInstrument
        {
            get { return SimpleIoc.Default.GetInstance<SelectSiteViewModel>(SiteToInstrumentToken); }
        }

        /// <summary>
        /// Built during the static constructor, so this returns an instance from the start.
        /// </summary>
        public SelectedSiteViewModel SiteToInstrumentList
        {
            get { return SimpleIoc.Default.GetInstance<SelectedSiteViewModel>(SiteToInstrumentToken); }
        }

        public SiteViewModel Sites
        {
            get { return SimpleIoc.Default.GetInstance<SiteViewModel>(ManagmentToken); }
        }

        public MeasurementListViewModel MeasurementList
        {
            get { return SimpleIoc.Default.GetInstance<MeasurementListViewModel>(ManagmentToken); }
        }

        public SelectEmployeeViewModel SelectEmployee
        {
            get { return SimpleIoc.Default.GetInstance<SelectEmployeeViewModel>(); }
        }

        public EditAddressViewModel EditAddress
        {
            get { return SimpleIoc.Default.GetInstance<EditAddressViewModel>(); }
        }

        /// <summary>
        /// The Cymemex management types share SiteToInstrumentToken with the plain ones without
        /// clashing, since SimpleIoc keys are per type. They exist only after one of the
        /// Register...Views methods has run.
        /// </summary>
        public CymemexCustomerListViewModel CymemexCustomerListToInstrument
        {
            get { return SimpleIoc.Default.GetInstance<CymemexCustomerListViewModel>(SiteToInstrumentToken); }
        }

        public CymemexSelectedSiteViewModel CymemexSiteToInstrumentList
        {
            get { return SimpleIoc.Default.GetInstance<CymemexSelectedSiteViewModel>(SiteToInstrumentToken); }
        }

        public CymemexSelectSiteViewModel CymemexSiteToInstrument
        {
            get { return SimpleIoc.Default.GetInstance<CymemexSelectSiteViewModel>(SiteToInstrumentToken); }
        }

        /// <summary>
        /// Resolves the Cymemex LiveGeneralViewModel alias. It is a different type from the
        /// LiveGeneralViewModel behind LiveView, and only RegisterSingleStartViews registers it.
        /// </summary>
        public CymemexLiveGeneralViewModel CymemexLiveView
        {
            get { return SimpleIoc.Default.GetInstance<CymemexLiveGeneralViewModel>(); }
        }

        /// <summary>
        /// The container keeps one instance per type, so in single-start mode this getter and
        /// LiveMeasurement return the same object.
        /// </summary>
        public CymemexLiveMeasurementViewModel CymemexLiveMeasurement
        {
            get { return SimpleIoc.Default.GetInstance<CymemexLiveMeasurementViewModel>(); }
        }

        /// <summary>
        /// Like CymemexLiveView, this type is registered only by RegisterSingleStartViews, so in
        /// other modes this getter throws.
        /// </summary>
        public CymemexExtrasLiveViewModel CymemexExtras
        {
            get { return SimpleIoc.Default.GetInstance<CymemexExtrasLiveViewModel>(); }
        }

        public CymemexAddExtrasViewModel CymemexAddExtras
        {
            get { return SimpleIoc.Default.GetInstance<CymemexAddExtrasViewModel>(); }
        }

        public LiveGeneralViewModel LiveView
        {
            get { return SimpleIoc.Default.GetInstance<LiveGeneralViewModel>(); }
        }

        public LiveMeasurementViewModel LiveMeasurement
        {
            get
            {
                // In single-start mode the Cymemex type must already be registered through
                // RegisterSingleStartViews, or this throws. It is handed out as a
                // LiveMeasurementViewModel, so it has to stay derived from that type.
                return IsCymemexSingleStart
                    ? SimpleIoc.Default.GetInstance<CymemexLiveMeasurementViewModel>()
                    : SimpleIoc.Default.GetInstance<LiveMeasurementViewModel>();
            }
        }

        /// <summary>
        /// Constructed in the static constructor in every mode, unlike LiveView and
        /// LiveMeasurement.
        /// </summary>
        public LiveGraphViewModel LiveGraph
        {
            get { return SimpleIoc.Default.GetInstance<LiveGraphViewModel>(); }
        }

        public SavedGeneralViewModel SavedGeneral
        {
            get { return SimpleIoc.Default.GetInstance<SavedGeneralViewModel>(); }
        }

        public SavedMeasurementViewModel SavedMeasurement
        {
            get { return SimpleIoc.Default.GetInstance<SavedMeasurementViewModel>(); }
        }

        /// <summary>
        /// Uses ModbusValueSettingsToken, the key GetModbusGeneralViewModel was registered under.
        /// SavedModbusGeneral below is a separate instance of the saved-device variant.
        /// </summary>
        public ModbusGeneralViewModel<BaseLiveModbusDevice> ModbusGeneral
        {
            get { return SimpleIoc.Default.GetInstance<ModbusGeneralViewModel<BaseLiveModbusDevice>>(ModbusValueSettingsToken); }
        }

        public ModbusMeasurementViewModel Modbus
        {
            get { return SimpleIoc.Default.GetInstance<ModbusMeasurementViewModel>(); }
        }

        public LiveModbusGraphViewModel LiveModbusGraph
        {
            get { return SimpleIoc.Default.GetInstance<LiveModbusGraphViewModel>(); }
        }

        public ModbusGeneralViewModel<BaseSavedModbusDevice> SavedModbusGeneral
        {
            get { return SimpleIoc.Default.GetInstance<ModbusGeneralViewModel<BaseSavedModbusDevice>>(SavedModbusValueSettingsToken); }
        }

        /// <summary>
        /// Both saved Modbus getters use ManagmentToken. They return the instances that
        /// GetSavedModbusMeasurementViewModel and GetSavedModbusGraphViewModel built during the
        /// static constructor.
        /// </summary>
        public SavedModbusMeasurementViewModel SavedModbus
        {
            get { return SimpleIoc.Default.GetInstance<SavedModbusMeasurementViewModel>(ManagmentToken); }
        }

        public SavedModbusGraphViewModel SavedModbusGraph
        {
            get { return SimpleIoc.Default.GetInstance<SavedModbusGraphViewModel>(ManagmentToken); }
        }

        public NewModbusSettingsViewModel NewModbusSettings
        {
            get { return SimpleIoc.Default.GetInstance<NewModbusSettingsViewModel>(); }
        }

        public SelectedModbusSettingsViewModel SelectedModbusSettings
        {
            get { return SimpleIoc.Default.GetInstance<SelectedModbusSettingsViewModel>(); }
        }

        /// <summary>
        /// The live and saved MQTT general view models are distinct closed generic types. This
        /// getter reads with MqttValueSettingsToken and SavedMqttGeneral with
        /// SavedMqttValueSettingsToken, matching their registrations.
        /// </summary>
        public MqttGeneralViewModel<LiveMqttDevice> MqttGeneral
        {
            get { return SimpleIoc.Default.GetInstance<MqttGeneralViewModel<LiveMqttDevice>>(MqttValueSettingsToken); }
        }

        public MqttMeasurementViewModel MqttMeasurement
        {
            get { return SimpleIoc.Default.GetInstance<MqttMeasurementViewModel>(); }
        }

        public LiveMqttGraphViewModel LiveMqttGraph
        {
            get { return SimpleIoc.Default.GetInstance<LiveMqttGraphViewModel>(); }
        }

        public MqttGeneralViewModel<SavedMqttDevice> SavedMqttGeneral
        {
            get { return SimpleIoc.Default.GetInstance<MqttGeneralViewModel<SavedMqttDevice>>(SavedMqttValueSettingsToken); }
        }

        /// <summary>
        /// Like the saved Modbus getters, the saved MQTT measurement and graph getters use
        /// ManagmentToken to reach instances built during static construction.
        /// </summary>
        public SavedMqttMeasurementViewModel SavedMqttMeasurement
        {
            get { return SimpleIoc.Default.GetInstance<SavedMqttMeasurementViewModel>(ManagmentToken); }
        }

        public SavedMqttGraphViewModel SavedMqttGraph
        {
            get { return SimpleIoc.Default.GetInstance<SavedMqttGraphViewModel>(ManagmentToken); }
        }

        public NewMqttSettingsViewModel NewMqttSettings
        {
            get { return SimpleIoc.Default.GetInstance<NewMqttSettingsViewModel>(); }
        }

        public SelectedMqttSettingsViewModel SelectedMqttSettings
        {
            get { return SimpleIoc.Default.GetInstance<SelectedMqttSettingsViewModel>(); }
        }

        public MqttSubscriptionsViewModel Subscriptions
        {
            get { return SimpleIoc.Default.GetInstance<MqttSubscriptionsViewModel>(); }
        }

        public MqttPublishViewModel PublishTopic
        {
            get { return SimpleIoc.Default.GetInstance<MqttPublishViewModel>(); }
        }

        public LiveTableViewModel LiveTable
        {
            get { return SimpleIoc.Default.GetInstance<LiveTableViewModel>(); }
        }

        /// <summary>
        /// Resolved under the key "deviceList", which no registration here uses. SimpleIoc builds
        /// this instance from the type's unkeyed registration and keeps it under that key. Cleanup
        /// unregisters the instance under this same key.
        /// </summary>
        public DeviceListViewModel DeviceList
        {
            get { return SimpleIoc.Default.GetInstance<DeviceListViewModel>("deviceList"); }
        }

        public SelectItemListViewModel SelectItemList
        {
            get { return SimpleIoc.Default.GetInstance<SelectItemListViewModel>(); }
        }

        public SelectControlListViewModel SelectControlList
        {
            get { return SimpleIoc.Default.GetInstance<SelectControlListViewModel>(); }
        }

        /// <summary>
        /// SavedTable and SavedGraph depend on the first CymemexHelper.IsValid block. SavedGraph is
        /// constructed there, and SavedTable on its first read.
        /// </summary>
        public SavedTableViewModel SavedTable
        {
            get { return SimpleIoc.Default.GetInstance<SavedTableViewModel>(); }
        }

        public SavedGraphViewModel SavedGraph
        {
            get { return SimpleIoc.Default.GetInstance<SavedGraphViewModel>(); }
        }

        public SiteInfoViewModel SiteInfo
        {
            get { return SimpleIoc.Default.GetInstance<SiteInfoViewModel>(ManagmentToken); }
        }

        public CustomerInfoViewModel CustomerInfo
        {
            get { return SimpleIoc.Default.GetInstance<CustomerInfoViewModel>(ManagmentToken); }
        }

        public EmployeeInfoViewModel EmployeeInfo
        {
            get { return SimpleIoc.Default.GetInstance<EmployeeInfoViewModel>(ManagmentToken); }
        }

        public ImageInfoViewModel ImageInfo
        {
            get { return SimpleIoc.Default.GetInstance<ImageInfoViewModel>(ManagmentToken); }
        }

        public CSVExportViewModel CSVExport
        {
            get { return SimpleIoc.Default.GetInstance<CSVExportViewModel>(); }
        }

        public PDFExportViewModel PDFExport
        {
            get { return SimpleIoc.Default.GetInstance<PDFExportViewModel>(); }
        }

        /// <summary>
        /// These three getters resolve the plain types from the second IsValid block. The Cymemex
        /// getters below resolve subtypes that the Register...Views methods register.
        /// </summary>
        public DataExchangeFromDeviceViewModel DataExchange
        {
            get { return SimpleIoc.Default.GetInstance<DataExchangeFromDeviceViewModel>(); }
        }

        public DataExchangeToDeviceViewModel DataExchangeToDevice
        {
            get { return SimpleIoc.Default.GetInstance<DataExchangeToDeviceViewModel>(); }
        }

        public DataExchangeGeneralViewModel DataExchangeGeneral
        {
            get { return SimpleIoc.Default.GetInstance<DataExchangeGeneralViewModel>(); }
        }

        /// <summary>
        /// Resolves the Cymemex subtype, which only the Register...Views methods register, so reading
        /// this earlier throws. It is returned through the base type, so the Cymemex class must remain
        /// derived from DataExchangeFromDeviceViewModel.
        /// </summary>
        public DataExchangeFromDeviceViewModel CymemexDataExchange
        {
            get { return SimpleIoc.Default.GetInstance<CymemexDataExchangeFromDeviceViewModel>(); }
        }

        public DataExchangeToDeviceViewModel CymemexDataExchangeToDevice
        {
            // Same rule as CymemexDataExchange: the subtype comes from a Register...Views method
            // and is returned as DataExchangeToDeviceViewModel, so it must stay derived from that
            // type.
            get { return SimpleIoc.Default.GetInstance<CymemexDataExchangeToDeviceViewModel>(); }
        }

        public DataExchangeGeneralViewModel CymemexDataExchangeGeneral
        {
            // Both Register...Views methods register this general Cymemex type without true, so
            // the first read here constructs it.
            get { return SimpleIoc.Default.GetInstance<CymemexDataExchangeGeneralViewModel>(); }
        }

        /// <summary>
        /// ValueSetting, TableValueSelection, GraphValueSelection and the four CSV import getters
        /// return instances built during the static constructor, because all of them were
        /// registered with true.
        /// </summary>
        public ValueSettingViewModel ValueSetting
        {
            get { return SimpleIoc.Default.GetInstance<ValueSettingViewModel>(); }
        }

        public TableValueSelectionViewModel TableValueSelection
        {
            get { return SimpleIoc.Default.GetInstance<TableValueSelectionViewModel>(); }
        }

        public GraphValueSelectionViewModel GraphValueSelection
        {
            get { return SimpleIoc.Default.GetInstance<GraphValueSelectionViewModel>(); }
        }

        public CSVImportGeneralViewModel CSVImportGeneral
        {
            get { return SimpleIoc.Default.GetInstance<CSVImportGeneralViewModel>(); }
        }

        public CSVImportSelectionViewModel CSVImportSelection
        {
            get { return SimpleIoc.Default.GetInstance<CSVImportSelectionViewModel>(); }
        }

        public CSVImportViewModel CSVImport
        {
            get { return SimpleIoc.Default.GetInstance<CSVImportViewModel>(); }
        }

        public CSVImportFileViewModel CSVImportFile
        {
            get { return SimpleIoc.Default.GetInstance<CSVImportFileViewModel>(); }
        }

        public AppSettingsViewModel AppSettings
        {
            get { return SimpleIoc.Default.GetInstance<AppSettingsViewModel>(); }
        }

        /// <summary>
        /// Unregisters the keyed DeviceList instance, then lets Reset drop every registration and
        /// cached instance. The static constructor does not run again, so after this call every
        /// getter throws.
        /// </summary>
        public static void Cleanup()
        {
            SimpleIoc.Default.Unregister<DeviceListViewModel>("deviceList");
            SimpleIoc.Default.Reset();
        }

        internal static void PrepareCleanup()
        {
            // Only broadcasts ShutDownMessage(true) through Messenger.Default to whatever
            // recipients registered for it. It leaves the container alone; Cleanup empties that
            // separately.
            Messenger.Default.Send(new ShutDownMessage(true));
        }

        /// <summary>
        /// Registers the Cymemex data-exchange subtypes and the three SiteToInstrumentToken Cymemex
        /// management factories. CymemexDataExchange, CymemexCustomerListToInstrument and the
        /// related getters depend on these. RegisterSingleStartViews calls this method.
        /// </summary>
        internal static void RegisterPcToInstrumentViews()
        {
            // With CymemexHelper.IsValid true, both are built during registration; otherwise on first
            // read.
            SimpleIoc.Default.Register<CymemexDataExchangeFromDeviceViewModel>(CymemexHelper.IsValid);
            SimpleIoc.Default.Register<CymemexDataExchangeToDeviceViewModel>(CymemexHelper.IsValid);
            // Never built immediately; the first read of CymemexDataExchangeGeneral creates it.
            SimpleIoc.Default.Register<CymemexDataExchangeGeneralViewModel>();
            // Each factory constructs its Cymemex type with SiteToInstrumentToken. Only the
            // selected-site list, which passes true, is created during this call; the customer
            // list and site selection are created on first read.
            SimpleIoc.Default.Register(GetCymemexSiteToInstrumentCustomerListViewModel, SiteToInstrumentToken);
            SimpleIoc.Default.Register(GetCymemexSiteToInstrumentViewModel, SiteToInstrumentToken);
            SimpleIoc.Default.Register(GetCymemexSiteToInstrumentListViewModel, SiteToInstrumentToken, true);
        }

        /// <summary>
        /// Makes exactly the same registrations as RegisterPcToInstrumentViews. Once either method
        /// has run, calling the other throws at its first keyed factory, which is already
        /// registered.
        /// </summary>
        internal static void RegisterInstrumentToPcViews()
        {
            SimpleIoc.Default.Register<CymemexDataExchangeFromDeviceViewModel>(CymemexHelper.IsValid);
            SimpleIoc.Default.Register<CymemexDataExchangeToDeviceViewModel>(CymemexHelper.IsValid);
            SimpleIoc.Default.Register<CymemexDataExchangeGeneralViewModel>();
            SimpleIoc.Default.Register(GetCymemexSiteToInstrumentCustomerListViewModel, SiteToInstrumentToken);
            SimpleIoc.Default.Register(GetCymemexSiteToInstrumentViewModel, SiteToInstrumentToken);
            SimpleIoc.Default.Register(GetCymemexSiteToInstrumentListViewModel, SiteToInstrumentToken, true);
        }

        /// <summary>
        /// Needed in single-start mode, where the static constructor left LiveMeasurementViewModel
        /// unregistered. LiveMeasurement works only after this method has registered the Cymemex
        /// measurement type.
        /// </summary>
        internal static void RegisterSingleStartViews()
        {
            // Registers the live Cymemex views, then the PC-to-instrument set. Calling either of the
            // other two Register...Views methods afterwards re-registers the same keyed factories
            // and throws.
            SimpleIoc.Default.Register<CymemexLiveGeneralViewModel>();
            // Lazy, so its instance is created on the first read of CymemexLiveMeasurement, or of
            // LiveMeasurement in single-start mode.
            SimpleIoc.Default.Register<CymemexLiveMeasurementViewModel>();
            // Built immediately only when CymemexHelper.IsValid is true.
            SimpleIoc.Default.Register<CymemexExtrasLiveViewModel>(CymemexHelper.IsValid);
            RegisterPcToInstrumentViews();
        }

        #region private register util methods

        /// <summary>
        /// Creates the Managment ViewModel for the DI container
        /// </summary>
        private static ManagmentViewModel GetManagmentManagmentViewModel()
        {
            return new ManagmentViewModel(ManagmentToken);
        }

        /// <summary>
        /// Each factory in this region passes one token to its constructor and is registered under
        /// that same token. An instance's own token therefore matches the key it is stored under.
        /// </summary>
        private static SiteListViewModel GetManagmentSiteListViewModel()
        {
            return new SiteListViewModel(ManagmentToken);
        }

        private static CustomerViewModel GetManagmentCustomerViewModel()
        {
            return new CustomerViewModel(ManagmentToken);
        }

        private static SiteViewModel GetManagmentSiteViewModel()
        {
            return new SiteViewModel(ManagmentToken);
        }

        private static MeasurementListViewModel GetManagmentMeasurementListViewModel()
        {
            return new MeasurementListViewModel(ManagmentToken);
        }

        private static CustomerListViewModel GetManagmentCustomerListViewModel()
        {
            return new CustomerListViewModel(ManagmentToken);
        }

        private static CustomerListViewModel GetSiteSelectionCustomerListViewModel()
        {
            return new CustomerListViewModel(SiteSelectionToken);
        }

        private static CustomerListViewModel GetSiteToInstrumentCustomerListViewModel()
        {
            // Example: the first read of CustomerListToInstrument runs this factory. It builds a
            // CustomerListViewModel with "SiteToInstrumentToken", and SimpleIoc keeps it under
            // that key, so later reads return the same object.
            return new CustomerListViewModel(SiteToInstrumentToken);
        }

        private static SelectSiteViewModel GetSelectSiteViewModel()
        {
            return new SelectSiteViewModel(SiteSelectionToken);
        }

        private static SelectSiteViewModel GetSiteToInstrumentViewModel()
        {
            return new SelectSiteViewModel(SiteToInstrumentToken);
        }

        private static SelectedSiteViewModel GetSiteToInstrumentListViewModel()
        {
            return new SelectedSiteViewModel(SiteToInstrumentToken);
        }

        private static SelectCustomerListViewModel GetCustomerSelectionCustomerListViewModel()
        {
            return new SelectCustomerListViewModel(CustomerSelectionToken);
        }

        private static MeasurementListViewModel GetMeasurementSelectionSiteListViewModel()
        {
            // Builds the SiteSelectionToken MeasurementListViewModel. MeasurementList instead
            // reads the ManagmentToken instance made by GetManagmentMeasurementListViewModel.
            return new MeasurementListViewModel(SiteSelectionToken);
        }

        private static CymemexCustomerListViewModel GetCymemexSiteToInstrumentCustomerListViewModel()
        {
            // These three Cymemex factories are registered only inside RegisterPcToInstrumentViews
            // and RegisterInstrumentToPcViews, never by the static constructor.
            return new CymemexCustomerListViewModel(SiteToInstrumentToken);
        }

        private static CymemexSelectSiteViewModel GetCymemexSiteToInstrumentViewModel()
        {
            return new CymemexSelectSiteViewModel(SiteToInstrumentToken);
        }

        private static CymemexSelectedSiteViewModel GetCymemexSiteToInstrumentListViewModel()
        {
            return new CymemexSelectedSiteViewModel(SiteToInstrumentToken);
        }

        private static SiteInfoViewModel GetSiteInfoView()
        {
            return new SiteInfoViewModel(ManagmentToken);
        }

        private static EmployeeInfoViewModel GetEmployeeInfo()
        {
            return new EmployeeInfoViewModel(ManagmentToken);
        }

        private static CustomerInfoViewModel GetCustomerInfoView()
        {
            return new CustomerInfoViewModel(ManagmentToken);
        }

        private static ImageInfoViewModel GetImageInfoView()
        {
            return new ImageInfoViewModel(ManagmentToken);
        }

        private static ModbusGeneralViewModel<BaseLiveModbusDevice> GetModbusGeneralViewModel()
        {
            // The type argument must match the registration and the ModbusGeneral getter;
            // ModbusGeneralViewModel<BaseSavedModbusDevice> is a separate registration with its
            // own factory.
            return new ModbusGeneralViewModel<BaseLiveModbusDevice>(ModbusValueSettingsToken);
        }

        private static ModbusGeneralViewModel<BaseSavedModbusDevice> GetSavedModbusGeneralViewModel()
        {
            return new ModbusGeneralViewModel<BaseSavedModbusDevice>(SavedModbusValueSettingsToken);
        }

        private static SavedModbusMeasurementViewModel GetSavedModbusMeasurementViewModel()
        {
            return new SavedModbusMeasurementViewModel(ManagmentToken);
        }

        private static SavedModbusGraphViewModel GetSavedModbusGraphViewModel()
        {
            return new SavedModbusGraphViewModel(ManagmentToken);
        }

        private static MqttGeneralViewModel<LiveMqttDevice> GetMqttGeneralViewModel()
        {
            return new MqttGeneralViewModel<LiveMqttDevice>(MqttValueSettingsToken);
        }

        private static MqttGeneralViewModel<SavedMqttDevice> GetSavedMqttGeneralViewModel()
        {
            return new MqttGeneralViewModel<SavedMqttDevice>(SavedMqttValueSettingsToken);
        }

        private static SavedMqttMeasurementViewModel GetSavedMqttMeasurementViewModel()
        {
            // Runs during the static constructor, because both saved MQTT factories are registered
            // with true under ManagmentToken.
            return new SavedMqttMeasurementViewModel(ManagmentToken);
        }

        private static SavedMqttGraphViewModel GetSavedMqttGraphViewModel()
        {
            return new SavedMqttGraphViewModel(ManagmentToken);
        }

        #endregion
    }
}
