/*
 * Shows the sites marked as selected in the repository and transfers them one by one to the device
 * of the current LiveMeasurementContainer. A container arrives by messenger, and setting it hooks
 * the device's Disconnected event, which clears the container again. Sending can begin by deleting
 * all sites on the device, in which case the Deleted event of that command starts the transfer.
 * Transfers are chained: each SiteTransfered event triggers the next site until the list is
 * exhausted. IsSending disables the send button throughout, and any command error resets it.
 */
using DadexModels.DadData;
using DadexModels.Model;
using DatabaseClasses;
using GalaSoft.MvvmLight.Command;
using VelvaNix.CommunicationBluetooth;
using VelvaNix.DataBase;
using VelvaNix.Device;
using VelvaNix.Message;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using VelvaNix.Model;
using ClientModels;
using System.Collections.ObjectModel;
using CommandCommunication.Events;
using CommandCommunication.Interface;
using VelvaNix.Views.Popups;
using VelvaNix.CommunicationGsm;
using VelvaNix.Properties;
using System.Windows.Forms;

namespace VelvaNix.ViewModel
{
    public class SelectedSiteViewModel : SiteListViewModel
    {
        private int _index;
        private LiveMeasurementContainer _container;
        private TransferSiteCommand _siteCommand;
        private DeleteAllSitesCommand _deleteSites;
        private RelayCommand _sendToInstrumentCommand;
        private bool _isSending = false;

        
        public SelectedSiteViewModel(String messageToken):base(messageToken) 
        {
            // Any LiveMeasurementContainer message replaces the current connection and resets the
            // send state.
            MessengerInstance.Register<LiveMeasurementContainer>(this, (container) => { ConnectToContainer(container); });
            
        }

        private void ConnectToContainer(LiveMeasurementContainer container)
        {
            Container = container;
            // Nulling the commands makes their getters rebuild them against the new container's
            // connector on next access.
            SiteCommand = null;
            DeleteSites = null;
            IsSending = false;
            SendToInstrumentCommand.RaiseCanExecuteChanged();
        }

        
        
        
        private void HandleDisconnectEvent(object sender, EventArgs e)
        {
            ConnectToContainer(null);
        }


        /// <summary>
        /// Each loaded site gets the repository and its customer before the default view is built;
        /// CanExecute of the send command is re-queried because Sites.Count may have changed.
        /// </summary>
        protected override void LoadSitesFromDataBase()
        {
            Sites = new ObservableCollection<SiteModel>(RepositoryAccess.Repo.GetSelectedSites<SiteModel>());    
            foreach (var site in Sites)
            {
                site.Repo = RepositoryAccess.Repo;
                site.LoadCustomer();
            }
                      
            SendToInstrumentCommand.RaiseCanExecuteChanged();

            Collection = CollectionViewSource.GetDefaultView(Sites);
           
        }

     

        

        public bool IsSending
        {
            get { return _isSending; }
            set { 
                // Set returns true only when the value actually changes, so CanExecuteChanged is
                // raised just on real transitions.
                if (Set(ref _isSending, value))
                {
                    SendToInstrumentCommand.RaiseCanExecuteChanged();
                }
                
            }
        }

        public LiveMeasurementContainer Container
        {
            get { return _container; }
            set {
                // Unhooks the old device before replacing it, so disconnects of a previous device
                // no longer reach this view model.
                if (_container != null && _container != value)
                {
                    _container.Device.Disconnected -= HandleDisconnectEvent;
                }
                if (Set(ref _container, value))
                {
                    if (_container != null)
                    {
                        _container.Device.Disconnected += HandleDisconnectEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Shared error reporter; both command getters attach it so that a missing device answer is
        /// shown to the user.
        /// </summary>
        private static void OnConnectionError(Exception ex)
        {
         
                MessageBox.Show(Resources.NoAnswerFromDevice, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Information);
            
        }

        private static void ConnectToOnConnectionError(DadexDataModel ddm)
        {
            ddm.ErrorOccurred += OnConnectionError;
        }

        public TransferSiteCommand SiteCommand
        {
            get { 
                // With a container, the command is wired for chaining, sending and error
                // reporting, and an error also clears IsSending so the button re-enables. Without
                // a container, the return line creates and caches a command with no handlers,
                // which stays until ConnectToContainer resets the property.
                if (_siteCommand == null & Container != null)
                {
                    _siteCommand= new TransferSiteCommand(RepositoryAccess.Repo);
                    _siteCommand.SiteTransfered += OnSiteTransfered;
                    _siteCommand.StartSend += Container.Connector.SendCommand;
                    ConnectToOnConnectionError(_siteCommand);
                    _siteCommand.ErrorOccurred += ex => IsSending = false;
                }
                return _siteCommand ?? (_siteCommand = new TransferSiteCommand(RepositoryAccess.Repo));
            }
            set { Set(ref _siteCommand, value); }
        }

        public DeleteAllSitesCommand DeleteSites
        {
            get {

                if (_deleteSites == null)
                {
                    _deleteSites = new DeleteAllSitesCommand(RepositoryAccess.Repo);
                    // Unlike SiteCommand, there is no container check here, so Container must be
                    // set before this getter runs; CanExecute of SendToInstrumentCommand requires
                    // it on the send path.
                    _deleteSites.StartSend += Container.Connector.SendCommand;
                    _deleteSites.Deleted += OnSitesDeleted;
                    ConnectToOnConnectionError(_deleteSites);
                    _deleteSites.ErrorOccurred += ex => IsSending = false;
                }
                return _deleteSites; 
            }
            set { Set(ref  _deleteSites, value); }
        }

        public RelayCommand DeselectCommand
        {
            get 
            {
                // A new command is built on each access; it clears Selected on every site in
                // Sites.
                return new RelayCommand(() =>{
                    foreach (SiteModel site in Sites)
                    {
                        site.Selected = false;
                    }
                });
            }
        }

        public RelayCommand SendToInstrumentCommand
        {
            get
            {
                return _sendToInstrumentCommand ?? (_sendToInstrumentCommand = new RelayCommand(
                    () =>
                    {
                        // Yes deletes all sites on the device first and lets OnSitesDeleted start
                        // the transfer; No sends without deleting.
                        DialogResult result = MessageBox.Show(Resources.DeleteExistingSites, "VelvaNix", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result == DialogResult.Yes)
                        {
                            IsSending = true;
                            DeleteSites.InvokeStartSend();
                           


                        }

                        else
                        {

                            StartSendToInstrument();
                        }
                    },
                    () =>
                    {
                        // Sending is allowed only while idle, connected, and with at least one
                        // site loaded.
                        return !IsSending && Container != null && Sites.Count > 0;
                    }));
            }
          
        }

        private void StartSendToInstrument()
        {
            IsSending = true;
            // Starts at -1 because SendNextSite increments before indexing, so the first site sent
            // is index 0.
            _index = -1;
            SendNextSite();

        }

        private void OnSitesDeleted(DeleteCommand dc)
        {
            StartSendToInstrument();
        }

        private void OnSiteTransfered(TransferSiteCommand sc)
        {
            SendNextSite();
        }

        public bool CanSelectSites => false;

        /// <summary>
        /// Walks the sites in the order of the Collection view, not Sites. With three sites,
        /// successive calls raise _index to 0, 1 and 2 and send each one. The fourth call, reached
        /// from the third SiteTransfered event, sees 3 and finishes by deselecting all sites,
        /// showing the success message and clearing IsSending.
        /// </summary>
        private void SendNextSite()
        {
            _index += 1;
            if (_index < Collection.Cast<SiteModel>().ToList().Count)
            {
                SiteCommand.Site = Collection.Cast<SiteModel>().ToList()[_index];
                SiteCommand.InvokeStartSend();
            }

            else
            {
                DeselectCommand.Execute(null);
                MessageBox.Show(Resources.SitesSuccessfullyTransfered, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Information);
                IsSending = false;
            }

        }

    }

}
