/*
 * Holds the saved Modbus device that is currently shown and reacts to messenger traffic about it.
 * A device message sent on the constructor's token swaps the shown device. Off the UI thread it
 * cancels any live-value read still loading on the old device, then on the UI thread it assigns
 * the new one and loads its values. Other registrations answer value-settings requests, store a
 * chosen site on the measurement, and recompute names, average points and selected values. The
 * site and export commands are enabled only while a device is set, and changing the device
 * re-queries them.
 */
using ClientModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using SELROVIA.Command.Communication;
using SELROVIA.Modbus;
using VelvaNix.DataBase;
using VelvaNix.Helper;
using VelvaNix.Message;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using VelvaNix.Model;

namespace VelvaNix.ViewModel
{
    public class SavedModbusMeasurementViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for Container; it stays null until a device message arrives, and the other
        /// handlers return early while it is null.
        /// </summary>
        private SavedModbusDevice _container;
        /// <summary>
        /// Token used both by the site-selection request and by the SiteModel registration, so the
        /// chosen site comes back through the handler in the constructor.
        /// </summary>
        private const string _siteForSavedModbus = "SiteForSavedModbus";

        private int _selectedIndex;

        public SavedModbusMeasurementViewModel(string messageToken)
        {
            MessageToken = messageToken;
            MessengerInstance.Register<SavedModbusDevice>(this, MessageToken, async (device) =>
            {
                UIHelper.SetBusyState();
                await Task.Run(() =>
                {
                    // Computed before Container is replaced, so sending the same device again
                    // neither cancels nor reloads its values.
                    bool isSameDevice = Container != null && Container.Equals(device);
                    if (Container != null && !isSameDevice)
                    {
                        // Only a read that is still in progress is cancelled, so the old device's
                        // loader stops once the device is replaced.
                        if (Container.LiveValues != null && Container.LiveValues.IsLoading)
                            Container.LiveValues.CancelLoading();
                    }
                    // Assignment goes through the dispatcher because the Container setter raises
                    // property-changed and command notifications.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        Container = device;
                        if (Container != null && !isSameDevice)
                            Container.LoadValues();
                    });

                }).ConfigureAwait(true);

            });

            // Answers a value-settings request with the current control and the selected tab
            // index; nothing is sent when no device is shown.
            MessengerInstance.Register<object>(this, ViewModelLocator.SavedModbusValueSettingsToken, obj =>
            {
                if (Container == null) return;
                MessengerInstance.Send<ValueSettingsParameter>(new ValueSettingsParameter() { SelectedControl = Container.SelectedControl, SelectedIndex = SelectedIndex });
            });

            // Receives the site picked after SelectSiteForMeasurementCommand and stores it on the
            // shown measurement's date.
            MessengerInstance.Register<SiteModel>(this, _siteForSavedModbus, site =>
            {
                if (Container != null)
                {
                    UIHelper.SetBusyState();
                    Container.MeasurementDate.SaveSiteReference(site);
                }
            });

            MessengerInstance.Register<string>(this, "NamesAndUnits", async s =>
            {
                if (Container == null) return;
                // Average points are recomputed first, and the selected values are rebuilt
                // afterwards on a pool thread, so the selection uses the new averages.
                await Container.UpdateAvgPoints().ContinueWith(t => Container.MakeSelectedValues(), TaskScheduler.Default).ConfigureAwait(true);
            });

            MessengerInstance.Register<string>(this, "ModbusValues", s =>
            {
                if (Container == null) return;
                // Names are reformatted first. The continuation then refreshes average points only
                // when the settings make them available, and rebuilds the selected values in
                // either case.
                Container.UpdateFormatedNames().ContinueWith(async t =>
                {
                    if (SettingsModel.GetInstance(RepositoryAccess.Repo).AvgPointsAvailable)
                    {
                        await Container.UpdateAvgPoints().ConfigureAwait(true);
                    }
                    Container.MakeSelectedValues();
                }, TaskScheduler.Default);
            });
        }


        public string MessageToken { get; set; }
        public SavedModbusDevice Container
        {
            get => _container;
            set
            {
                // Commands are re-queried only when the reference actually changes, since each
                // command's can-execute depends on whether a device is set.
                if (Set(ref _container, value))
                {
                    SelectSiteForMeasurementCommand.RaiseCanExecuteChanged();
                    ExportCSVCommand.RaiseCanExecuteChanged();
                    ExportPDFCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Captions for the three views: table, graph and extras.
        /// </summary>
        public ObservableCollection<string> Items { get; private set; } = new ObservableCollection<string>() { VelvaNix.Properties.Resources.Table, VelvaNix.Properties.Resources.Graph, VelvaNix.Properties.Resources.Extras };
        public virtual int SelectedIndex
        {
            get => _selectedIndex;
            set => Set(ref _selectedIndex, value);
        }
        private bool _isCommentEditing;
        public bool IsCommentEditing
        {
            get => _isCommentEditing;
            set => Set(ref _isCommentEditing, value);
        }
        /// <summary>
        /// Can-execute predicate shared by the site and export commands.
        /// </summary>
        private bool IsDeviceSelected()
        {
            return Container != null;
        }
        private RelayCommand _selectSiteForMeasurementCommand;
        public RelayCommand SelectSiteForMeasurementCommand
        {
            // Created lazily on first access and cached, so RaiseCanExecuteChanged reaches the
            // same instance the view holds.
            get => _selectSiteForMeasurementCommand ?? (_selectSiteForMeasurementCommand = new RelayCommand(() => MessengerInstance.Send<SelectSiteMessage>(new SelectSiteMessage() { MessageToken = _siteForSavedModbus }), () => IsDeviceSelected()));
        }
        private RelayCommand _exportCSVCommand;
        public RelayCommand ExportCSVCommand
        {
            get => _exportCSVCommand ?? (_exportCSVCommand = new RelayCommand(() =>
            {
                // The CSV creator wraps the current device and is handed to whichever recipient
                // handles BaseCSVCreator messages.
                BaseCSVCreator csv = new ModbusCSVCreator(Container);
                MessengerInstance.Send<BaseCSVCreator>(csv);
            }, () => IsDeviceSelected()));
        }
        private RelayCommand _exportPDFCommand;
        public RelayCommand ExportPDFCommand
        {
            // Enabled only when a device is set and the license allows PDF export.
            get => _exportPDFCommand ?? (_exportPDFCommand = new RelayCommand(() =>
            {
                MessengerInstance.Send<PDFExportMessage>(new PDFExportMessage() { Container = Container });
            }, () => IsDeviceSelected() && LicenseLimitationModel.CanExportPdf));
        }
        public RelayCommand EditCommentCommand
        {
            // Unlike the other commands, this one is built anew on every get; it toggles comment
            // editing on and off.
            get => new RelayCommand(() => IsCommentEditing = !IsCommentEditing);
        }


    }
}
