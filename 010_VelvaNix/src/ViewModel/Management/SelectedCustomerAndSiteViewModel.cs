/*
 * Adds a selected site on top of the selected customer, fed by SiteModel messages under the same
 * MessageToken. Any customer change, including to null, clears the site, so derived classes get
 * OnSelectedSiteChanged for both changes.
 */
using ClientModels.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.ViewModel.Management
{
    public class SelectedCustomerAndSiteViewModel : SelectedCustomerViewModel
    {
        protected SiteModel _selectedSite;

        public SelectedCustomerAndSiteViewModel(string messageToken) : base(messageToken)
        {
            // The method group binds to the SiteModel overload, which routes each message through
            // the SelectedSite setter.
            MessengerInstance.Register<SiteModel>(this, MessageToken, OnSelectedSiteChanged);
        }

        public SiteModel SelectedSite
        {
            get { return _selectedSite; }
            set
            {
                if (Set(() => SelectedSite, ref _selectedSite, value))
                {
                    OnSelectedSiteChanged();
                }
            }
        }

        protected override void OnSelectedCustomerChanged()
        {
            base.OnSelectedCustomerChanged();
            SelectedSite = null;
        }

        protected virtual void OnSelectedSiteChanged()
        {
        }

        protected void OnSelectedSiteChanged(SiteModel selectedSite)
        {
            SelectedSite = selectedSite;
        }
    }
}
