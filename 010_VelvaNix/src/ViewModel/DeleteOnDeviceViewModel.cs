/*
 * Lets the user delete all sites, all measurements, or sites together with their measurements on a
 * connected device. A StartDeleteOnDeviceMessage supplies the LiveMeasurementContainer and clears
 * the three cached delete commands. The next button press then rebuilds the matching command and
 * wires its StartSend to that container's connector. When any command reports a successful
 * deletion, OnDeleted runs the same close path as the OK button, which sends the finished and
 * close-window messages.
 */
using DadexModels.Command;
using DadexModels.Model;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.DataBase;
using VelvaNix.Message;
using VelvaNix.Model;
using System;

namespace VelvaNix.ViewModel
{
    public class DeleteOnDeviceViewModel : ViewModelBase
    {
        private DeleteAllSitesCommand _deleteSites;
        private DeleteAllMeasurements _deleteMeasurements;
        private DeleteSitesWithMeasurementsCommand _deleteSitesWithMeasurements;
        private RelayCommand _okCommand;
        private RelayCommand _deleteMeasurementsCommand;
        private RelayCommand _deleteSitesCommand;
        private RelayCommand _deleteSitesWithMeasurementsCommand;

        

        public DeleteOnDeviceViewModel()
        {
            // Each start message rebinds to a new container; nulling the commands forces the lazy
            // getters to create fresh ones hooked to this container's connector rather than the
            // previous one.
            MessengerInstance.Register<StartDeleteOnDeviceMessage>(this, (deleteOnDeviceMsg) => 
                {
                    Container = deleteOnDeviceMsg.Container;
                    DeleteSites = null;
                    DeleteMeasurements = null;
                    DeleteSitesWithMeasurements = null;

                });
        }

        /// <summary>
        /// Shared completion handler for all three delete commands; a failed deletion does nothing
        /// here, so the window stays open until OK is pressed.
        /// </summary>
        private void OnDeleted(DadexModels.Model.DeleteCommand command)
        {
            if (command.WasDeletingSuccessfull())
            {
                OKExecute();
            }
        }

        private DeleteAllSitesCommand DeleteSites
        {
            get
            {
                // The command is created on first use; Container must already have been set by a
                // start message, because its Connector is dereferenced when wiring StartSend.
                if (_deleteSites == null)
                {
                    _deleteSites = new DeleteAllSitesCommand(RepositoryAccess.Repo);
                    _deleteSites.StartSend += Container.Connector.SendCommand;
                    _deleteSites.Deleted += OnDeleted;
                }
                return _deleteSites;
            }
            set
            {
                Set(ref _deleteSites, value);
            }
        }

        private DeleteAllMeasurements DeleteMeasurements
        {
            get
            {
                if (_deleteMeasurements == null)
                {
                    _deleteMeasurements = new DeleteAllMeasurements(RepositoryAccess.Repo);
                    _deleteMeasurements.StartSend += Container.Connector.SendCommand;
                    _deleteMeasurements.Deleted += OnDeleted;
                }
                return _deleteMeasurements;
            }
            set
            {
                Set(ref _deleteMeasurements, value);
            }
        }

        private DeleteSitesWithMeasurementsCommand DeleteSitesWithMeasurements
        {
            get
            {
                if (_deleteSitesWithMeasurements == null)
                {
                    _deleteSitesWithMeasurements = new DeleteSitesWithMeasurementsCommand(RepositoryAccess.Repo);
                    _deleteSitesWithMeasurements.StartSend += Container.Connector.SendCommand;
                    _deleteSitesWithMeasurements.Deleted += OnDeleted; 
                }
                return _deleteSitesWithMeasurements;
            }
            set
            {
                Set(ref _deleteSitesWithMeasurements, value);
            }
        }

        /// <summary>
        /// Holds the connection context from the last StartDeleteOnDeviceMessage; it raises no
        /// change notification.
        /// </summary>
        private LiveMeasurementContainer Container
        { 
            get;
            set;
        }

        public RelayCommand OKCommand 
        {
            get
            {
                return _okCommand ?? (_okCommand = new RelayCommand(OKExecute));
            }
        }

        /// <summary>
        /// Sends two token messages in a fixed order: DeleteOnDeviceFinished is sent before
        /// closeWindow.
        /// </summary>
        private void OKExecute()
        {
            MessengerInstance.Send<Object>(new object(), ViewModelLocator.DeleteOnDeviceFinished);
            MessengerInstance.Send<Object>(new object(), ViewModelLocator.closeWindow);
        }


        public RelayCommand DeleteMeasurementsCommand
        {
            get
            {
                return _deleteMeasurementsCommand ?? (_deleteMeasurementsCommand = new RelayCommand(DeleteMeasurementsExecute));
            }
        }

        /// <summary>
        /// Only starts the send; the outcome arrives later through the Deleted event, which
        /// OnDeleted handles.
        /// </summary>
        private void DeleteMeasurementsExecute()
        {
            DeleteMeasurements.InvokeStartSend();
        }

        public RelayCommand DeleteSitesCommand
        {
            get
            {
                return _deleteSitesCommand ?? (_deleteSitesCommand = new RelayCommand(DeleteSitesExecute));
            }
        }

        private void DeleteSitesExecute()
        {
            DeleteSites.InvokeStartSend();
        }

        public RelayCommand DeleteSitesWithMeasurementsCommand
        {
            get
            {
                return _deleteSitesWithMeasurementsCommand ?? (_deleteSitesWithMeasurementsCommand = new RelayCommand(DeleteSitesWithMeasurementsExecute));
            }
        }

        private void DeleteSitesWithMeasurementsExecute()
        {
            DeleteSitesWithMeasurements.InvokeStartSend();
        }


      



    }
}
