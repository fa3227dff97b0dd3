/*
 * Adapts the customer list to a pick-and-close dialog: any change of SelectedCustomer closes the
 * window, and Cancel does the same after clearing the choice.
 */
using ClientModels.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.ViewModel.Management
{
    public class SelectCustomerListViewModel : CustomerListViewModel
    {
        RelayCommand _cancelCommand;

        public SelectCustomerListViewModel(string messageToken) : base(messageToken)
        {

        }

        /// <summary>
        /// A non-null choice runs the base handling first, then CancelExecute resets the selection
        /// to null. That reset re-enters this method with null, which skips the base call.
        /// </summary>
        protected override void OnSelectedCustomerChanged()
        {
            if(SelectedCustomer != null)
                base.OnSelectedCustomerChanged();
            CancelExecute();
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => CancelExecute())); }
        }

        private void CancelExecute()
        {
            SelectedCustomer = null;
            MessengerInstance.Send<object>(new object(), ViewModelLocator.CloseWindow);
        }
    }
}
