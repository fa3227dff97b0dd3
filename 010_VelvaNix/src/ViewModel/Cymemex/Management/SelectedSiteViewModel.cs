/*
 * Keeps the list of sites chosen for sending to the instrument, following the selection state of
 * individual sites. Unless the file already requests customer deletion, sending first asks whether
 * the measurements on the device should be deleted. After a transfer, a transmission result is
 * written to the answer file and the helper is closed.
 */
using VelvaNix.ViewModel.Management;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ClientModels.Models;
using DadexModels.Model.Commands;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using VelvaNix.Database;
using System.Windows.Data;
using VelvaNix.Helper;
using VelvaNix.Message;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Model;

namespace VelvaNix.ViewModel.Cymemex.Management
{
    public class SelectedSiteViewModel : VelvaNix.ViewModel.Management.SelectedSiteViewModel
    {
        public SelectedSiteViewModel(string messageToken) : base(messageToken)
        {
        }

        /// <summary>
        /// With a site, the list follows its Selected flag: a selected site is added once and an
        /// unselected one is removed. With null, the list is cleared. The collection view and the
        /// send command's can-execute state are refreshed in every case.
        /// </summary>
        protected override void LoadSitesFromDataBase(SiteModel site = null)
        {
            if (_sitesOriginal == null)
                _sitesOriginal = new List<SiteModel>();

            if (site != null)
            {
                if (site.Selected)
                {
                    if (!_sitesOriginal.Contains(site))
                        _sitesOriginal.Add(site);
                }
                else
                {
                    if (_sitesOriginal.Contains(site))
                        _sitesOriginal.Remove(site);
                }
            }
            else
            {
                _sitesOriginal.Clear();
            }

            Sites = new ObservableCollection<SiteModel>(_sitesOriginal);
            Collection = CollectionViewSource.GetDefaultView(Sites);
            SendToInstrumentCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// When the file asks for customers to be deleted, sending goes straight to the base class.
        /// Otherwise the user decides: Yes builds and runs a delete-all command, No sends without deleting,
        /// and Cancel or closing the dialog does nothing.
        /// </summary>
        protected override void SendToInstrumentExecute()
        {
            // Only an explicit true counts; a missing Control element or a false or null flag
            // leads to the dialog.
            if (CymemexEncoding.PcToInstrument.Control?.DeleteCustomers == true)
            {
                base.SendToInstrumentExecute();
            }
            else
            {
                var result = MessageBox.Show(Properties.Resources.DeleteMeasurementsOnDevice,
                    "VelvaNix", MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Exclamation);
                switch (result)
                {
                    case DialogResult.Yes:
                        // Check for every measurement on every instrument
                        var command =
                            new DeleteAllMeasurementsCommand((IBlobRepository)RepositoryAccess.Repo);
                        // The command is wired to the connector for sending and to OnDeleted for
                        // its result before it is started.
                        command.SendCommand += Container.Connector.OnSendCommand;
                        command.Deleted += OnDeleted;
                        command.SendCommandInvoke();
                        break;
                    case DialogResult.No:
                        StartSendToInstrument();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// After the base handling, the transmission result is built, and the helper is closed only
        /// if building and writing both succeed.
        /// </summary>
        protected override async void OnTransferCompleted()
        {
            base.OnTransferCompleted();
            var itemsCreator = new CymemexItemsCreator(Container);
            var created = await itemsCreator.MakeTransmissionResult(null);
            if (created)
            {
                if (CymemexHelper.Instance.Write(itemsCreator.Xml))
                {
                    CymemexHelper.Instance.Close();
                }
            }
        }
    }
}
