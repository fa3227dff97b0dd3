/*
 * Drives the dialog that deletes sites, measurements or both on a connected device. A
 * StartDeleteOnDeviceMessage supplies the container and clears the cached device commands, so each
 * one is rebuilt on first use and hooked to that container's connector and to OnDeleted. The three
 * public commands only call SendCommandInvoke on those device commands, and the outcome comes back
 * through the Deleted event. On success OKCommand runs on the UI scheduler and sends
 * DeleteOnDeviceFinished, then CloseWindow; on failure an error box is shown and the window stays
 * open. The start message must arrive before any delete command runs, because the getters read
 * _container.Connector.
 */
using DadexModels.Model.Commands;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Database;
using VelvaNix.Message;
using VelvaNix.Model;
using System.Threading.Tasks;
using System.Windows;

namespace VelvaNix.ViewModel.SubViewModel
{
    public class DeleteOnDeviceViewModel : ViewModelBase
    {
        /// <summary>
        /// Captured in the constructor, which therefore has to run on a thread with a
        /// synchronization context, such as the UI thread; FromCurrentSynchronizationContext throws
        /// otherwise.
        /// </summary>
        private readonly TaskScheduler _syncContext;

        private LiveMeasurementContainer _container;
        private DeleteAllSitesCommand _deleteSites;
        private DeleteAllMeasurementsCommand _deleteMeasurements;
        private DeleteSitesWithMeasurementsCommand _deleteSitesWithMeasurements;

        public DeleteOnDeviceViewModel()
        {
            MessengerInstance.Register<StartDeleteOnDeviceMessage>(this, deleteOnDeviceMsg =>
            {
                _container = deleteOnDeviceMsg.Container;
                DeleteSites = null;
                DeleteMeasurements = null;
                DeleteSitesWithMeasurements = null;
            });
            _syncContext = TaskScheduler.FromCurrentSynchronizationContext();
        }

        #region Properties

        /// <summary>
        /// Built only while the field is null, so the SendCommand and Deleted handlers are attached
        /// once per instance. The setter is used only to drop the instance.
        /// </summary>
        private DeleteAllSitesCommand DeleteSites
        {
            get 
            {
                if (_deleteSites == null)
                {
                    _deleteSites = new DeleteAllSitesCommand(RepositoryAccess.Repo);
                    _deleteSites.SendCommand += _container.Connector.OnSendCommand;
                    _deleteSites.Deleted += OnDeleted;
                }
                return _deleteSites; 
            }
            set { Set(ref _deleteSites, value); }
        }

        private DeleteAllMeasurementsCommand DeleteMeasurements
        {
            get
            {
                if (_deleteMeasurements == null)
                {
                    _deleteMeasurements = new DeleteAllMeasurementsCommand(RepositoryAccess.Repo);
                    _deleteMeasurements.SendCommand += _container.Connector.OnSendCommand;
                    _deleteMeasurements.Deleted += OnDeleted;
                }
                return _deleteMeasurements; 
            }
            set { Set(ref _deleteMeasurements, value); }
        }

        private DeleteSitesWithMeasurementsCommand DeleteSitesWithMeasurements
        {
            get
            {
                if (_deleteSitesWithMeasurements == null)
                {
                    _deleteSitesWithMeasurements = new DeleteSitesWithMeasurementsCommand(RepositoryAccess.Repo);
                    _deleteSitesWithMeasurements.SendCommand += _container.Connector.OnSendCommand;
                    _deleteSitesWithMeasurements.Deleted += OnDeleted;
                }
                return _deleteSitesWithMeasurements; 
            }
            set { Set(ref _deleteSitesWithMeasurements, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Queues the action as a task on the captured scheduler, so it runs on the thread the view
        /// model was created on, whatever thread raised Deleted.
        /// </summary>
        private void InvokeOnUi(System.Action action)
        {
            new Task(action).Start(_syncContext);
        }

        private void OnDeleted(DeleteCommand command)
        {
            if(command.DeletedSuccessfully)
            {
                InvokeOnUi(() => OKCommand.Execute(null));
            }
            else
            {
                MessageBox.Show("Could not delete", "Error");
            }
        }

        #endregion

        #region Commands

        public RelayCommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // DeleteOnDeviceFinished is sent before CloseWindow, so its listeners get it
                    // before the window closes.
                    MessengerInstance.Send(new object(), ViewModelLocator.DeleteOnDeviceFinished);
                    MessengerInstance.Send(new object(), ViewModelLocator.CloseWindow);
                });
            }
        }

        public RelayCommand DeleteMeasurementsCommand
        {
            get
            {
                // The device command is read inside the lambda, so it is built when the command
                // runs, not when a binding reads this property.
                return new RelayCommand(() => DeleteMeasurements.SendCommandInvoke());
            }
        }

        public RelayCommand DeleteSitesCommand
        {
            get
            {
                return new RelayCommand(() => DeleteSites.SendCommandInvoke());
            }
        }

        public RelayCommand DeleteSitesWithMeasurementsCommand
        {
            get
            {
                return new RelayCommand(() => DeleteSitesWithMeasurements.SendCommandInvoke());
            }
        }

        #endregion
    }
}
