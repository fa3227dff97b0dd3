/*
 * Turns the inherited employee view into a picker: a SelectEmployeeMessage sets the token that the
 * chosen employee is later broadcast under. Picking an employee sends it, clears the selection and
 * closes the second window.
 */
using ClientModels.Models;
using GalaSoft.MvvmLight.Threading;
using VelvaNix.Message;

namespace VelvaNix.ViewModel.Management
{
    public class SelectEmployeeViewModel : EmployeeViewModel
    {
        public SelectEmployeeViewModel()
        {
            MessengerInstance.Register<SelectEmployeeMessage>(this, (message) =>
            {
                SelectToken = message.MessageToken;
            });
        }

        public string SelectToken { get; set; }

        protected override void SelectedSiteDidChange()
        {
            if (SelectedEmployee != null)
            {
                MessengerInstance.Send(SelectedEmployee, SelectToken);
                SelectedEmployee = null;
                CancelCommandExecute();
            }
        }

        protected override void CancelCommandExecute()
        {
            base.CancelCommandExecute();
            // The second window closes after the base cancel, both after a pick and on a plain
            // cancel.
            MessengerInstance.Send(new object(), ViewModelLocator.CloseSecondWindow);
        }
    }
}
