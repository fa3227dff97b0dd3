/*
 * Presents a saved MQTT measurement chosen by messages on the token given to the constructor.
 * Switching to a different device cancels the old device's loading off the UI thread, then assigns
 * the new one on the UI thread and loads its values. Each change of Container re-evaluates the
 * site and export commands. Other handlers answer value-settings requests, store a chosen site,
 * and refresh formatted names and selected values.
 */
using ClientModels.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using MqttCommunication.Devices;
using System.Threading.Tasks;

namespace VelvaNix.ViewModel.Mqtt
{
    public class SavedMqttMeasurementViewModel : ViewModelBase
    {
        #region const
        private const string _siteForSavedMqtt = "SiteForSavedMqtt";
        #endregion

        #region Fields
        private SavedMqttDevice _container;
        private int _selectedIndex;
        private bool _isCommentEditing;

        private RelayCommand _selectSiteForMeasurementCommand;

        private RelayCommand _exportCSVCommand;
        private RelayCommand _exportPDFCommand;
        #endregion
        public SavedMqttMeasurementViewModel(string messageToken)
        {
            MessageToken = messageToken;
            MessengerInstance.Register<SavedMqttDevice>(this, MessageToken, async device =>
            {   
                // The busy state is set before the work moves to a background task.
                Helper.UIHelper.SetBusyState();
                await Task.Run(() =>
                {
                    // Computed on the background thread against the device currently shown, before
                    // Container changes.
                    bool isSameDevice = Container != null && Container.Equals(device);
                    if (Container != null && !isSameDevice)
                    {
                        if (Container.LiveValues != null && Container.LiveValues.IsLoading)
                            Container.LiveValues.CancelLoading();
                    }

                    // Container is assigned on the UI thread. LoadValues runs only for a
                    // different, non-null device, so resending the same device does not reload it,
                    // and null clears the view.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        Container = device;
                        if (Container != null && !isSameDevice)
                            Container.LoadValues();
                    });
                }).ConfigureAwait(true);
            });

            MessengerInstance.Register<object>(this, ViewModelLocator.SavedMqttValueSettingsToken, obj =>
            {
                if (Container == null) return;

                MessengerInstance.Send(new Helper.ValueSettingsParameter()
                {
                    SelectedControl = Container.SelectedControl,
                    SelectedIndex = SelectedIndex
                });
            });

            // Second half of the site round trip: SelectSiteForMeasurementCommand sends a
            // SelectSiteMessage with this token, and the SiteModel reply arrives here. The token
            // is a constant, so every instance with a device receives the reply.
            MessengerInstance.Register<SiteModel>(this, _siteForSavedMqtt, (site) =>
            {
                if (Container != null)
                {
                    Helper.UIHelper.SetBusyState();
                    Container.MeasurementDate.SaveSiteReference(site);
                }
            });

            MessengerInstance.Register<string>(this, "NamesAndUnits", async s =>
            {
                if (Container == null) return;
            });

           

            MessengerInstance.Register<string>(this, "MqttValues", s =>
            {
                if (Container == null) return;

                // The continuation runs on the thread pool. Because it is an async lambda,
                // ContinueWith returns once MakeSelectedValues is started, not when it finishes.
                Container.UpdateFormatedNames().ContinueWith(async t =>
                {
                    if (ClientModels.Models.SettingsModel.GetInstance(Database.RepositoryAccess.Repo).AvgPointsAvailable)
                    {
                    }

                    await Container.MakeSelectedValues();
                }, TaskScheduler.Default);
            });
        }

        #region Properties
        public System.Collections.Generic.List<string> Items
        {
            get
            {
                // Builds a new list from localized resource strings on each read.
                return new System.Collections.Generic.List<string>
                {
                    Properties.Resources.Table,
                    Properties.Resources.Graph,
                    Properties.Resources.Extras
                };
            }
        }
        public string MessageToken{ get; set; }
        public SavedMqttDevice Container
        {
            get { return _container; }
            set
            {
                // Set returns true only on a real change. Reading each command property creates it
                // lazily if needed before re-evaluating it.
                if (Set(ref _container, value))
                {
                    SelectSiteForMeasurementCommand.RaiseCanExecuteChanged();
                    ExportCSVCommand.RaiseCanExecuteChanged();
                    ExportPDFCommand.RaiseCanExecuteChanged();
                }
            }
        }
        public virtual int SelectedIndex
        {
            get { return _selectedIndex; }
            set { Set(ref _selectedIndex, value); }
        }

        public bool IsCommentEditing
        {
            get { return _isCommentEditing; }
            set { Set(ref _isCommentEditing, value); }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Shared can-execute for the site and export commands.
        /// </summary>
        private bool _isDeviceSelected() => Container != null;
        #endregion

        #region Commands
        public RelayCommand SelectSiteForMeasurementCommand
        {
            get
            {
                return _selectSiteForMeasurementCommand ?? (_selectSiteForMeasurementCommand =
                    new RelayCommand(() =>
                    {
                        MessengerInstance.Send(new Message.SelectSiteMessage { MessageToken = _siteForSavedMqtt });
                    },
                    () => _isDeviceSelected()));
            }
        }

        public RelayCommand ExportCSVCommand
        {
            get
            {
                // The creator is sent typed as BaseCSVCreator, so receivers registered for the
                // base type get it.
                return _exportCSVCommand ?? (_exportCSVCommand =
                    new RelayCommand(
                        () => MessengerInstance.Send(new Helper.ModbusCSVCreator(Container) as Helper.BaseCSVCreator),
                        () => _isDeviceSelected()));
            }
        }

        public RelayCommand ExportPDFCommand
        {
            get
            {
                // PDF export additionally requires the license to allow it.
                return _exportPDFCommand ?? (_exportPDFCommand = new RelayCommand(
                    () => MessengerInstance.Send(new Message.PDFExportMessage() { Container = Container }),
                    () => _isDeviceSelected() && Model.LicenseLimitationModel.CanExportPdf));
            }
        }

        /// <summary>
        /// Each read creates a new command that toggles IsCommentEditing.
        /// </summary>
        public RelayCommand EditCommentCommand { get => new RelayCommand(() => IsCommentEditing = !IsCommentEditing); }
        #endregion
    }
}
