/*
 * Tracks the customer chosen through messages sent on the constructor's token and lets subclasses
 * react when that customer changes.
 */
using GalaSoft.MvvmLight;
using ClientModels;

namespace VelvaNix.ViewModel
{
    public class SelectedCustomerViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so the flag set by OnCustomerOrSiteNoChanged and cleared by CustomerOrSiteUpdate
        /// is shared by every instance.
        /// </summary>
        public static bool IsNewOrUpdate { get; private set; }
        protected CustomerModel _selectedCustomer;

        public SelectedCustomerViewModel(string messageToken)
        {
            MessageToken = messageToken;
            MessengerInstance.Register<CustomerModel>(this, MessageToken, (CustomerModel selectedCustomer) =>
            {
                SelectedCustomer = selectedCustomer;
            });
        }

        protected void OnCustomerOrSiteNoChanged() => IsNewOrUpdate = true;
        protected void CustomerOrSiteUpdate() => IsNewOrUpdate = false;
        protected virtual void SelectedCustomerDidChange()
        {

        }

        public string MessageToken { get; set; }

        public CustomerModel SelectedCustomer
        {
            get => _selectedCustomer;
            set
            {
                // Set returns false for an unchanged value, so the hook runs only on real changes.
                if (Set(ref _selectedCustomer, value))
                {
                    SelectedCustomerDidChange();
                }
            }
        }
    }
}
