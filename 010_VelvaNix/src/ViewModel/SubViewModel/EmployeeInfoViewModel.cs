/*
 * Tracks which stored measurement or saved device is shown and loads its linked employee from the
 * repository's reference table. Containers arrive under the token passed to the constructor.
 * Picking an employee goes out as a SelectEmployeeMessage; the reply is written as a reference on
 * the container's measurement date and then read back. Deleting removes that reference and clears
 * SelectedEmployee, which re-evaluates whether deleting is possible.
 */
using ClientModels.Interfaces;
using ClientModels.Models;
using DadexModels.Model;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELROVIA.Modbus.Devices;
using VelvaNix.Database;
using VelvaNix.Message;
using System.Linq;

namespace VelvaNix.ViewModel.SubViewModel
{
    /// <summary>
    /// Shows and edits the employee linked to a stored measurement. Containers and devices arrive
    /// under the per-instance token. Chosen employees arrive under a per-instance token built from
    /// the static EmployeeForSavedDadex prefix.
    /// </summary>
    public class EmployeeInfoViewModel : ViewModelBase
    {
        public static string EmployeeForSavedDadex = "EmployeeForSavedDadex";
        /// <summary>
        /// Format N writes the GUID as 32 hex digits without dashes. Each instance therefore gets
        /// its own reply token, and only the instance that asked handles the chosen employee.
        /// </summary>
        private readonly string _employeeToken = EmployeeForSavedDadex + System.Guid.NewGuid().ToString("N");
        protected EmployeeModel _selectedEmployee;
        private RelayCommand _selecteEmployeeCommand;
        private RelayCommand _deleteEmployeeCommand;

        public EmployeeInfoViewModel(string messageToken)
        {
            MessageToken = messageToken;
            MessengerInstance.Register<MeasurementDateContainer>(this, MessageToken, container =>
            {
                Container = container;
                this.SelectedEmployee = LoadEmployee(container);
            });
            MessengerInstance.Register<BaseSavedModbusDevice>(this, MessageToken, device =>
            {
                Container = device;
                // The device is assigned to the IMeasurementDateContainer property, so from then
                // on it is handled exactly like a container.
                this.SelectedEmployee = LoadEmployee(Container);
            });
            MessengerInstance.Register<EmployeeModel>(this, _employeeToken,
                (employee) =>
                {
                    // A reply that comes before any container has been received is dropped.
                    if(Container != null)
                    {
                        Container.MeasurementDate.SaveEmployeeReference(employee);
                        // The employee is read back from the repository rather than taken from the
                        // message, so the view shows the reference as stored.
                        this.SelectedEmployee = LoadEmployee(Container);
                    }
                });
        }

        #region Properties

        private string MessageToken { get; set; }
        private IMeasurementDateContainer Container { get; set; }
        public EmployeeModel SelectedEmployee
        {
            get { return _selectedEmployee; }
            set
            {
                if(Set(ref _selectedEmployee, value))
                {
                    DeleteEmployeeCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Looks up references of type ID 2 whose second reference is the measurement's blob ID. It
        /// loads the employee whose ID is the first reference of the first match. Returns null for
        /// a null container or when no reference exists.
        /// </summary>
        public static EmployeeModel LoadEmployee(IMeasurementDateContainer container)
        {
            if (container != null)
            {
                var refs = RepositoryAccess.Repo.GetTableRefWithTypIDAndRef2(
                    2,
                    container.MeasurementDate.BlobModel.ID);
                if(refs.Count() > 0)
                {
                    return RepositoryAccess.Repo.GetObjectWithID<EmployeeModel>(refs.First().RefId1);
                }
            }
            return null;
        }

        #endregion

        #region Commands

        public RelayCommand SelecteEmployeeCommand
        {
            get
            {
                return _selecteEmployeeCommand
                    ?? (_selecteEmployeeCommand = new RelayCommand(SelecteEmployeeExecute));
            }
        }

        /// <summary>
        /// Sets this instance's employee token as the token for the answer. The constructor handles
        /// EmployeeModel messages sent under it.
        /// </summary>
        private void SelecteEmployeeExecute()
        {
            MessengerInstance.Send(
                new SelectEmployeeMessage() { MessageToken = _employeeToken });
        }

        public RelayCommand DeleteEmployeeCommand
        {
            get
            {
                return _deleteEmployeeCommand
                    ?? (_deleteEmployeeCommand = new RelayCommand(
                                          DeleteEmployeeExecute,
                                          CanDeleteEmployeeExecute));
            }
        }

        private bool CanDeleteEmployeeExecute()
        {
            return SelectedEmployee != null && Container != null;
        }

        private void DeleteEmployeeExecute()
        {
            // Clearing SelectedEmployee after the reference is removed disables this command again
            // through the property setter.
            this.Container.MeasurementDate.DeleteEmployeeReference();
            this.SelectedEmployee = null;
        }
        #endregion
    }
}
