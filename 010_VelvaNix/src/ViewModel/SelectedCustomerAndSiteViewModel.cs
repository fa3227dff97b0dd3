/*
 * Adds a selected site to the selected-customer view model. A SiteModel message on the same token
 * sets the site, and any change of customer clears it.
 */
using ClientModels;
using GalaSoft.MvvmLight;
using VelvaNix.Model;
namespace VelvaNix.ViewModel
{
    public class SelectedCustomerAndSiteViewModel : SelectedCustomerViewModel
    {
        protected SiteModel _selectedSite;

        public SelectedCustomerAndSiteViewModel(string messageToken) : base(messageToken)
        {
            MessengerInstance.Register<SiteModel>(this, MessageToken, OnSelectedSiteChanged);
        }

        /// <summary>
        /// Hook for subclasses, called only when SelectedSite actually changes.
        /// </summary>
        protected virtual void SelectedSiteDidChange()
        {

        }
        public SiteModel SelectedSite
        {
            get
            {
                return _selectedSite;
            }
            set
            {
                if (Set(ref _selectedSite, value))
                {
                    SelectedSiteDidChange();
                }
            }
        }

        protected override void SelectedCustomerDidChange()
        {
            base.SelectedCustomerDidChange();
            // Runs after the base notification so that a site from the previous customer never
            // stays selected.
            SelectedSite = null;
        }

        protected void OnSelectedSiteChanged(SiteModel selectedSite) => SelectedSite = selectedSite;

    }
}
