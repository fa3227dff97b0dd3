/*
 * Sends the sites marked as selected in the database to a connected instrument, one at a time. A
 * LiveMeasurementContainer message supplies the connection. Setting it discards the lazily built
 * transfer and delete commands so they are rebuilt for the new connector, and a device disconnect
 * clears it. Sending starts with a prompt: Yes first deletes the sites on the instrument and
 * begins the transfer once deletion is reported, while No begins the transfer directly. Each site
 * is sent only after the instrument has answered for the previous one, and the answer handlers
 * continue on the UI thread. After the last site, sending stops, a success message is shown and
 * every site is deselected.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using ClientModels.Models;
using System.ComponentModel;
using System.Windows.Data;
using System.Collections.ObjectModel;
using VelvaNix.Database;
using System.Linq;
using DadexModels.Model.Commands;
using VelvaNix.Model;
using System;
using DatabaseClasses;
using System.Windows.Forms;

namespace VelvaNix.ViewModel.Management
{
    public class SelectedSiteViewModel : SiteListViewModel
    {
        private bool _isSending = false;

        private int _transferdSites;
        private LiveMeasurementContainer _container;
		private TransferSiteCommand _siteCommand;
        private DeleteAllSitesCommand _deleteSites;
        private RelayCommand _sendToInstrumentCommand;

		public SelectedSiteViewModel(string messageToken)
            : base(messageToken)
        {
            // Registered without a token, so it receives containers sent without one.
            MessengerInstance.Register<LiveMeasurementContainer>(this, container => ConnectToContainer(container));
		}

        public bool CanSelectSites => false;

        public int TransferedSites
        {
            get { return _transferdSites; }
            set { Set(ref _transferdSites, value); }
        }

        public bool IsSending
        {
            get { return _isSending; }
            set 
            { 
                if (Set(ref _isSending, value))
                SendToInstrumentCommand.RaiseCanExecuteChanged();
            }
        }

        public LiveMeasurementContainer Container 
        { 
            get => _container;
            set 
            {
                // Unsubscribes from the previous device so that its disconnect no longer resets
                // this view model.
                if (_container != null
                    && _container != value)
                {
                    _container.Device.Disconnected  -= OnDisconnected;
                }

                if (Set(ref _container, value) && _container != null)
                {
                    _container.Device.Disconnected += OnDisconnected;
				}
			} 
        }

        private void ConnectToContainer(LiveMeasurementContainer container)
        {
            Container = container;
            // Clearing both commands makes their getters rebuild them against the new container's
            // connector on next use.
            SiteCommand = null;
            DeleteSites = null;
            IsSending = false;
			SendToInstrumentCommand.RaiseCanExecuteChanged();
		}

		protected override void LoadSitesFromDataBase(SiteModel site = null)
        {
            // Loads only the sites the repository reports as selected, not every site.
            Sites = new ObservableCollection<SiteModel>(RepositoryAccess.Repo.GetSelectedSites<SiteModel>());

            // Sending walks this default view, so its order decides the order in which sites are
            // transferred.
            Collection = CollectionViewSource.GetDefaultView(Sites);

            InitSitesWithRepo();
            SendToInstrumentCommand.RaiseCanExecuteChanged();
        }
        
        private static void ConnectToOnConnectionError(DadexDataModel ddm)
		{
			ddm.ErrorOccurred += OnConnectionError;
		}

        /// <summary>
        /// Stars the sending of sites to the dadex instrument
        /// </summary>
        protected void StartSendToInstrument()
        {
            IsSending = true;
            // TransferedSites serves as both the progress count and the index of the next site, so
            // it must start at zero.
            TransferedSites = 0;
            SendNextSite();
        }

        /// <summary>
        /// Sends the next site in the list to the dadex instrument
        /// </summary>
        private void SendNextSite()
        {
            // With three sites, calls send indices 0, 1 and 2, and the fourth call, at count 3,
            // finishes. Each call sends one site and then waits for OnSiteTransfered.
            if(TransferedSites < Collection.Cast<SiteModel>().ToList().Count)
            {
                SiteCommand.Site = Collection.Cast<SiteModel>().ToList()[TransferedSites];
                SiteCommand.SendCommandInvoke();
                // The counter is incremented right after sending, so it already includes the site
                // whose answer is still pending.
                TransferedSites++;
            }
            else
            {
                IsSending = false;
                OnTransferCompleted();
            }
        }

        protected virtual void SendToInstrumentExecute()
        {
            // Cancel, or closing the box, starts nothing.
            var res = System.Windows.Forms.MessageBox.Show(Properties.Resources.DeleteExistingSites,"VelvaNix", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            switch (res)
            {
                case DialogResult.Yes:
                    // The transfer itself starts later, from OnDeleted, once the instrument
                    // answers.
                    DeleteSites.SendCommandInvoke();
                    break;
                case DialogResult.No:
                    StartSendToInstrument();
                    break;
            }
        }

		private static void OnConnectionError(Exception ex)
		{
			// Errors whose message contains this text are ignored; every other error shows the
			// no-answer notice. Being static, it is one handler shared by all commands.
			if (ex.Message.Contains("Wrong command!"))
				return;

			System.Windows.Forms.MessageBox.Show(Properties.Resources.NoAnswerFromDevice, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

        /// <summary>
        /// A disconnect clears the container and the commands, which disables sending.
        /// </summary>
        private void OnDisconnected(object sender, EventArgs e) => ConnectToContainer(null);

		protected void OnDeleted(DeleteCommand command)
        {
            if(command.DeletedSuccessfully)
            {
                // The dispatcher runs the start on the UI thread because it changes bound
                // properties and commands.
                DispatcherHelper.CheckBeginInvokeOnUI(() => StartSendToInstrument());
            }
            else
            {
                if (System.Windows.Forms.MessageBox.Show("Could not delete\nResume anyway?", "Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => StartSendToInstrument());
                }
            }
        }

        /// <summary>
        /// This method is called when the instrument has answered the transfer command
        /// </summary>
        /// <param name="command">the answer command from the instrument</param>
        private void OnSiteTransfered(TransferSiteCommand command)
        {
            // check for OK answer
            if(command.TransferedSuccessfully)
            {
                //start sending the next site on GUI thread
                DispatcherHelper.CheckBeginInvokeOnUI(() => SendNextSite());
            }
            else
            {
                if (System.Windows.Forms.MessageBox.Show("Could not transfer " + command.Site.SiteNo + "\nResume anyway?", "Error", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => SendNextSite());
                }
                else
                {
                    // Stopping here skips OnTransferCompleted, so no success message appears and
                    // the sites stay selected.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => IsSending = false);
                }
            }
        }

		protected virtual void OnTransferCompleted()
        {
			System.Windows.Forms.MessageBox.Show(Properties.Resources.SitesSuccessfullyTransfered, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Information);
			// Clears the Selected flag on each loaded site.
			DeselectCommand.Execute(null);
		}		

		private TransferSiteCommand GetTransferSiteCommand()
        {
			// Without a container, the command is built with no send handler or answer
			// subscription attached.
			if (Container != null)
			{
				var instance = new TransferSiteCommand(RepositoryAccess.Repo);
				instance.SiteTransfered += OnSiteTransfered;
				instance.SendCommand += Container.Connector.OnSendCommand;
				ConnectToOnConnectionError(instance);
				return instance;
			}
			else
				return new TransferSiteCommand(RepositoryAccess.Repo);
		}

        private DeleteAllSitesCommand GetDeleteAllSitesCommand()
        {
            var instance = new DeleteAllSitesCommand(RepositoryAccess.Repo);
            // Wired to the current container's connector. It is created on first use of
            // DeleteSites, which the send command only reaches while a container is set.
            instance.SendCommand += Container.Connector.OnSendCommand;
            instance.Deleted += OnDeleted;
			ConnectToOnConnectionError(instance);
			return instance;
        }

        public TransferSiteCommand SiteCommand
        {
            get => _siteCommand ?? (_siteCommand = GetTransferSiteCommand());
            set => Set(ref _siteCommand, value);
        }

        public DeleteAllSitesCommand DeleteSites
        {
            get => _deleteSites ?? (_deleteSites = GetDeleteAllSitesCommand());
            set => Set(ref _deleteSites, value);
        }

        /// <summary>
        /// Every read of this property builds a new command instance.
        /// </summary>
        public RelayCommand DeselectCommand => new RelayCommand(() => 
        {
            foreach(var site in Sites)
            {
                site.Selected = false;
            }
        });

        /// <summary>
        /// Enabled only while nothing is being sent, a container is connected and at least one
        /// selected site is loaded.
        /// </summary>
        public virtual RelayCommand SendToInstrumentCommand => _sendToInstrumentCommand ?? (_sendToInstrumentCommand = new RelayCommand(SendToInstrumentExecute, () => !IsSending && Container != null && Sites.Count > 0));
    }
}
