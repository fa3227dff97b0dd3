using ClientModels;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using VelvaNix.DataBase;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;

namespace VelvaNix.ViewModel
{
    /// <summary>
    /// View model for the EmployeeUserControl, enabling easy editing and adding of Employees
    /// </summary>
    public class EmployeeViewModel : ViewModelBase
    {
        #region DataChangedHandler
        //Register to DataBaseUpdate, to be notified when Employees are added, removed or updated
        public EmployeeViewModel()
        {
            // Any message with this token reloads the whole list; the employee it carries is
            // ignored.
            MessengerInstance.Register<EmployeeModel>(this, "DataBaseUpdate", (employee) => LoadEmployeesFromDataBase());
            LoadEmployeesFromDataBase();
        }
        #endregion

        #region Public Properties
        #region Employees
        private ObservableCollection<EmployeeModel> _employees;
        //The list of employees that can be edited
        public ObservableCollection<EmployeeModel> Employees
        {
            get { return _employees; }
            set
            {
                Set(() => Employees, ref _employees, value);
            }
        }
        //When a new list of employees is loaded from the database, re-select the previously
        // selected employee if it is still contained in the list
        private void LoadEmployeesFromDataBase()
        {
            // Remember the selection and clear it before the list is replaced, so the view never
            // selects an item from the old collection.
            var reSelectEmployee = SelectedEmployee;
            SelectedEmployee = null;
            Employees = new ObservableCollection<EmployeeModel>(RepositoryAccess.Repo.GetAllObjects<EmployeeModel>(true));
            foreach (var employee in Employees)
            {
                // Loaded employees need the repository so that saving and deleting them work.
                employee.Repo = RepositoryAccess.Repo;
                //Check to see if the employee previously edited or selected has the same ID as an
                //Employee in the new collection
                if (reSelectEmployee != null && reSelectEmployee.ID == employee.ID)
                {
                    // The previously held instance is kept, not the newly loaded one, so edits not
                    // yet saved stay in place.
                    SelectedEmployee = reSelectEmployee;
                }
            }
        }
        #endregion

        #region SelectedEmployee
        private EmployeeModel _selectedEmployee;
        //The selected EmployeeModel
        public EmployeeModel SelectedEmployee
        {
            get
            {
                return _selectedEmployee;
            }
            set
            {
                // Set returns true only when the value actually changed, so the follow-up logic
                // runs only on a real change.
                if (Set(() => SelectedEmployee, ref _selectedEmployee, value))
                {
                    SelectedSiteDidChange();
                }
            }
        }
        //Additional logic required when the selected employee changes. E.g. enable or disable commands
        protected virtual void SelectedSiteDidChange()
        {
           
            // Whether delete is allowed depends on the selection, so it must be re-evaluated each
            // time the selection changes.
            DeleteCommand.RaiseCanExecuteChanged();
        }
        #endregion
        #endregion

        #region SaveCommandFunctions
        private RelayCommand _saveCommand;
        /// <summary>
        /// Gets the SaveCommand.
        /// </summary>
        public RelayCommand SaveCommand
        {
            get
            {
                return _saveCommand
                    ?? (_saveCommand = new RelayCommand(SaveEmployee));
            }
        }

        private void SaveEmployee()
        {
            // Any other stored employee with this number blocks the save; the selection stays so the
            // number can be corrected.
            if (RepositoryAccess.Repo.DoesEmployeeNrExist(SelectedEmployee.EmployeeNo)
                && (!SelectedEmployee.IsSavedInDB
                    || Employees.Any(e => e.ID != SelectedEmployee.ID && e.EmployeeNo == SelectedEmployee.EmployeeNo)))
            {
                MessageBox.Show(Properties.Resources.EmployeeNoAlreadyExists, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                this.SelectedEmployee.SaveToRepo(false);
                // Clearing the selection ends editing once the employee is stored.
                SelectedEmployee = null;
            }
        }
        #endregion

        #region Cancel Update Command
        private RelayCommand _cancelCommand;
        /// <summary>
        /// Gets the CancelCommand.
        /// </summary>
        public RelayCommand CancelCommand
        {
            get
            {
                return _cancelCommand
                    ?? (_cancelCommand = new RelayCommand(CancelCommandExecute));
            }
        }

        protected virtual void CancelCommandExecute()
        {
            SelectedEmployee = null;
        }
        #endregion

        #region Delete Command
        private RelayCommand _deleteCommand;
        /// <summary>
        /// Gets the DeleteCommand.
        /// </summary>
        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand
                    ?? (_deleteCommand = new RelayCommand(DeleteEmployee, DelecteCommandCanExecute));
            }
        }
        //Can execute logic for Delete Command
        private bool DelecteCommandCanExecute()
        {
            // Only an employee already stored can be deleted; a new, unsaved one cannot.
            if (SelectedEmployee != null)
                return SelectedEmployee.IsSavedInDB;
            return false;
        }
        //Delete logic for the Delete Command
        private void DeleteEmployee()
        {
            var rslt = MessageBox.Show(Properties.Resources.ReallyDelete, "VelvaNix", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            // A Yes/No box returns only Yes or No, so anything but No goes on to delete.
            if (rslt == DialogResult.No)
                return;
            //Delete the selected employee
            SelectedEmployee.DeleteFromRepo();
            SelectedEmployee = null;
        }
        #endregion

        #region OKCommand
        private RelayCommand _okCommand;
        /// <summary>
        /// Gets the OKCommand.
        /// </summary>
        public RelayCommand OKCommand
        {
            get
            {
                return _okCommand
                    ?? (_okCommand = new RelayCommand(OKCommandExecute));
            }
        }

        private void OKCommandExecute()
        {
            SelectedEmployee = null;
            // Clear the selection first, then ask the hosting window to close.
            MessengerInstance.Send(new object(), ViewModelLocator.closeWindow);
        }
        #endregion

        #region New Employee Command
        private RelayCommand _newEmployeeCommand;
        /// <summary>
        /// Gets the NewEmployeeCommand.
        /// </summary>
        public RelayCommand NewEmployeeCommand
        {
            get
            {
                return _newEmployeeCommand
                    ?? (_newEmployeeCommand = new RelayCommand(NewEmployeeExecute));
            }
        }

        private void NewEmployeeExecute()
        {
            // The new employee is not in Employees until it is saved; its number is the
            // repository's next free one, stored as text.
            SelectedEmployee = new EmployeeModel(RepositoryAccess.Repo)
            {
                EmployeeNo = RepositoryAccess.Repo.GetNextEmployeeNr().ToString()
            };
        }
        #endregion

    }
}
