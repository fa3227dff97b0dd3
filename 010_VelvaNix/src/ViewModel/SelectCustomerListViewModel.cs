/*
 * Customer list used as a picker. Choosing a customer or cancelling clears the selection and sends
 * a close-window message.
 */
using ClientModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Message;


namespace VelvaNix.ViewModel
{
    public class SelectCustomerListViewModel : CustomerListViewModel
    {
        public SelectCustomerListViewModel(string messageToken) : base(messageToken)
        {

        }

        protected override void SelectedCustomerDidChange()
        {
            // A non-null pick gets the base handling before CancelExecute clears the selection and
            // closes the window.
            if (SelectedCustomer != null)
                base.SelectedCustomerDidChange();
            CancelExecute();
        }

        private RelayCommand _cancelCommand;
        public RelayCommand CancelCommand
        {
            get => _cancelCommand ?? (_cancelCommand = new RelayCommand(CancelExecute));
        }

        private void CancelExecute()
        {
            SelectedCustomer = null;
            MessengerInstance.Send<object>(new object(), ViewModelLocator.closeWindow);
        }
    }
}
