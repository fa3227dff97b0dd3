/*
 * Shows the site list in a selection window: picking a site sends it on the token from the latest
 * SelectSiteMessage and then closes the window through the CloseSecondWindow message.
 */
using System.Windows;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Database;
using VelvaNix.Message;
using VelvaNix.Properties;
using ClientModels.Models;

namespace VelvaNix.ViewModel.Management
{
    public class SelectSiteViewModel : SiteListViewModel
    {
        public SelectSiteViewModel(string messageToken) : base(messageToken)
        {
            MessengerInstance.Register<SelectSiteMessage>(this, message =>
            {
                // Each SelectSiteMessage replaces the token, so a pick goes to whoever asked most
                // recently.
                SelectToken = message.MessageToken;
            });
        }

        public bool CanSelectSites => true;

        public string SelectToken { get; set; }

        public void ToggleSiteSelection(bool status)
        {
            foreach (var site in Sites)
            {
                site.Selected = status;
            }
        }

        private void DoCancel()
        {
            MessengerInstance.Send<object>(new object(), ViewModelLocator.CloseSecondWindow);
        }

        /// <summary>
        /// Replaces the list's behaviour without calling the base override, so this class neither
        /// sends on MessageToken nor sends a LoadMeasurements message.
        /// </summary>
        protected override void OnSelectedSiteChanged()
        {
            if (SelectedSite != null)
            {
                MessengerInstance.Send<SiteModel>(SelectedSite, SelectToken);
                SelectedSite = null;

                DoCancel();
            }
        }

        public RelayCommand CancelCommand => new RelayCommand(() => DoCancel(), false);

        public RelayCommand SelectAllSitesCommand => new RelayCommand(() => ToggleSiteSelection(true), false);

        public RelayCommand DeselectAllSitesCommand => new RelayCommand(() => ToggleSiteSelection(false), false);
    }
}
