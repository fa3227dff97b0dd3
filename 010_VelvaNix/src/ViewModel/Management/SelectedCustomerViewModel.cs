/*
 * Base for the management view models. It keeps a message token and keeps SelectedCustomer in step
 * with CustomerModel messages sent under that token, calling a virtual hook on each real change.
 */
using ClientModels.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.ViewModel.Management
{
    public class SelectedCustomerViewModel : ViewModelBase
    {
        /// <summary>
        /// Static, so one flag is shared by every instance; the two protected methods below set it
        /// true and false.
        /// </summary>
        public static bool IsNewOrUpdate { get; private set; }

        protected CustomerModel _selectedCustomer;

        public SelectedCustomerViewModel(string messageToken)
        {
            // Must be set before Register, which reads MessageToken as the subscription token.
            MessageToken = messageToken;
            MessengerInstance.Register<CustomerModel>(this, MessageToken, selectedCustomer =>
            {
                SelectedCustomer = selectedCustomer;
            });
        }

        public string MessageToken { get; set; }

        public CustomerModel SelectedCustomer
        {
            get { return _selectedCustomer; }
            set
            {
                    if (Set(() => SelectedCustomer, ref _selectedCustomer, value))
                    {
                        OnSelectedCustomerChanged();
                    }
            }
        }

        protected void OnCustomerOrSiteNoChanged()
        {
            IsNewOrUpdate = true;
        }

        protected void CustomerOrSiteUpdate()
        {
            IsNewOrUpdate = false;
        }

        protected virtual void OnSelectedCustomerChanged()
        {
        }
    }
}
