/*
 * Holds the saved Modbus device shown in a table, graph and extras view, and reacts to messenger
 * messages sent on its token. A device message stops loading of a different previous device, then
 * assigns Container and loads values on a background chain of continuations, so messages are
 * handled in arrival order. Each change of Container re-evaluates the site and export commands on
 * the UI thread, and these commands need a device. Other messages request value settings, save a
 * site reference, or recompute average points and selected values of the current Container.
 */
using ClientModels.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using SELROVIA.Modbus.Devices;
using VelvaNix.Database;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.Properties;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelvaNix.ViewModel.Modbus
{
    public class SavedModbusMeasurementViewModel : ViewModelBase
    {
        //Constants
        private const string _siteForSavedModbus = "SiteForSavedModbus";

        /// <summary>
        /// A new list is built from the localized resource strings on every get.
        /// </summary>
        public List<string> Items
        {
           get { return new List<string> { Resources.Table, Resources.Graph, Resources.Extras }; }
        }


        public string MessageToken { get; set; }

        /// <summary>
        /// Starts as an already completed task so the first queued continuation runs at once; each
        /// device message chains onto the previous one. Continuations created with default options
        /// also run after a faulted predecessor, so one failed load does not block later devices.
        /// </summary>
        private Task _containerTask = Task.FromResult(0);

        private BaseSavedModbusDevice _container;
        public BaseSavedModbusDevice Container
        {
            get { return _container; }
            set
            {
                // Set returns true only on a real change, so the commands are re-queried only
                // then; the dispatcher call is needed because Container is usually assigned from a
                // thread-pool continuation.
                if (Set(ref _container, value))
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        SelectSiteForMeasurementCommand.RaiseCanExecuteChanged();
                        ExportCSVCommand.RaiseCanExecuteChanged();
                        ExportPDFCommand.RaiseCanExecuteChanged();
                    });
                }
            }
        }

        private int _selectedIndex;
        public virtual int SelectedIndex
        {
            get { return _selectedIndex; }
            set => Set(ref _selectedIndex, value);
        }

        private bool _isCommentEditing;

        public bool IsCommentEditing
        {
            get { return _isCommentEditing; }
            set => Set(ref _isCommentEditing, value);
        }


        public SavedModbusMeasurementViewModel(string messageToken)
        {
            MessageToken = messageToken;
            MessengerInstance.Register<BaseSavedModbusDevice>(this, MessageToken, measuringDevice =>
            {
                // Comparison happens when the message arrives, before the queued assignment, using
                // the device's Equals.
                bool isSameDevice = Container != null && Container.Equals(measuringDevice);

                // Stop any loading in progress
                if (Container != null && !isSameDevice)
                {
                    // Only a previous device that is still loading gets cancelled.
                    if (Container.LiveValues != null && Container.LiveValues.IsLoading)
                        Container.LiveValues.CancelLoading();
                }

                // Assignment and loading run off the UI thread in arrival order, and LoadValues starts only after
                // Container is set. A null device just clears Container.
                _containerTask = _containerTask.ContinueWith(t =>
                {
                    Container = measuringDevice;
                    // Re-sending the same device updates Container but does not reload its values.
                    if (measuringDevice != null && !isSameDevice) measuringDevice.LoadValues();
                }, TaskScheduler.Default);
            });

            // Any object on this token triggers a reply with the current control and tab index;
            // nothing is sent while no device is set.
            MessengerInstance.Register<object>(this, ViewModelLocator.SavedModbusValueSettingsToken, obj =>
            {
                if (Container != null)
                {
                    MessengerInstance.Send(new ValueSettingsParameter() { SelectedControl = Container.SelectedControl, SelectedIndex = SelectedIndex });
                }
            });

            MessengerInstance.Register<SiteModel>(this, _siteForSavedModbus,
                site =>
                {
                    if (Container != null)
                    {
                        // The busy state is set before the site reference is saved.
                        UIHelper.SetBusyState();
                        Container.MeasurementDate.SaveSiteReference(site);
                    }
                });

            MessengerInstance.Register<string>(this, "NamesAndUnits", async s =>
            {
                if (Container != null)
                {
                    // Average points are updated first, then selected values; because the
                    // continuation is an async lambda, ContinueWith yields a Task<Task>, and this
                    // await ends when that inner task is returned, not when MakeSelectedValues
                    // finishes.
                    await Container.UpdateAvgPoints().ContinueWith(async t => { await Container.MakeSelectedValues(); }, TaskScheduler.Default).ConfigureAwait(true);
                }
                });

            MessengerInstance.Register<string>(this, "ModbusValues", s =>
            {
                if (Container != null)
                {
                    // Not awaited: formatted names are refreshed first, then average points only
                    // when the settings allow them, then selected values.
                    Container.UpdateFormatedNames().ContinueWith(async t =>
                    {
                        if (SettingsModel.GetInstance(RepositoryAccess.Repo).AvgPointsAvailable)
                        {
                            await Container.UpdateAvgPoints().ConfigureAwait(true);
                        }

                        await Container.MakeSelectedValues();
                    }, TaskScheduler.Default);
                }
            });
        }

        public RelayCommand SelectSiteForMeasurementCommand
        {
            // Created once and cached so the Container setter raises CanExecuteChanged on the same
            // instance; the token in the request routes the chosen site back to the SiteModel
            // registration above.
            get { return _selectSiteForMeasurementCommand ?? (_selectSiteForMeasurementCommand = new RelayCommand(() => MessengerInstance.Send(new SelectSiteMessage() { MessageToken = _siteForSavedModbus }), () => _isDeviceSelected())); }
        }
        private RelayCommand _selectSiteForMeasurementCommand;

        public RelayCommand ExportCSVCommand
        {
            // The CSV creator is built with whatever Container is at execution time.
            get { return _exportCSVCommand ?? (_exportCSVCommand = new RelayCommand(() => MessengerInstance.Send<BaseCSVCreator>(new ModbusCSVCreator(Container)), () => _isDeviceSelected())); }
        }
        private RelayCommand _exportCSVCommand;


        public RelayCommand ExportPDFCommand
        {
            get
            {
                // Besides a device, PDF export also requires the license to allow it.
                return _exportPDFCommand ?? (_exportPDFCommand = new RelayCommand(() => MessengerInstance.Send(new PDFExportMessage()
                {
                    Container = Container,
                }), () => _isDeviceSelected() && LicenseLimitationModel.CanExportPdf));
            }
        }
        private RelayCommand _exportPDFCommand;

        bool _isDeviceSelected() => Container != null;

        /// <summary>
        /// Being expression-bodied, this returns a new command on every get; executing it flips the
        /// editing flag.
        /// </summary>
        public RelayCommand EditCommentCommand => new RelayCommand(() => IsCommentEditing = !IsCommentEditing);

    }
}
