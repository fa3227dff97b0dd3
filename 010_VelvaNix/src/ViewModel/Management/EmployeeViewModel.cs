/*
 * Backs an employee editing window: it holds the list of employees read from the repository and
 * one selected employee that the save, delete and new commands act on. The list is rebuilt
 * whenever an EmployeeModel message with the "DataBaseUpdate" token arrives, and the selection is
 * kept if its ID is still loaded. Each change of selection refreshes whether delete may run. Save,
 * delete and OK end by clearing the selection, and OK also asks for the window to close.
 */
using ClientModels.Interfaces;
using ClientModels.Models;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Database;
using VelvaNix.Properties;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace VelvaNix.ViewModel.Management
{
    public class EmployeeViewModel : ViewModelBase
    {
        private ObservableCollection<EmployeeModel> _employees;
        private EmployeeModel _selectedEmployee;
        RelayCommand _saveCommand;
        RelayCommand _cancelCommand;
        RelayCommand _deleteCommand;
        RelayCommand _newEmployeeCommand;
        RelayCommand _okCommand;

        public EmployeeViewModel()
        {
            // The message payload is ignored; any EmployeeModel sent with this token starts a full
            // reload.
            MessengerInstance.Register<EmployeeModel>(this, "DataBaseUpdate", employee => LoadEmployeesFromDataBase());
            LoadEmployeesFromDataBase();
        }

        public ObservableCollection<EmployeeModel> Employees
        {
            get { return _employees; }
            set { Set(() => Employees, ref _employees, value); }
        }

        public EmployeeModel SelectedEmployee
        {
            get { return _selectedEmployee; }
            set
            {
                if (Set(() => SelectedEmployee, ref _selectedEmployee, value))
                {
                    SelectedSiteDidChange();
                }
            }
        }

        void LoadEmployeesFromDataBase()
        {
            // The selection is cleared before the collection is swapped and restored afterwards
            // only if an employee with the same ID is loaded; the restored object is the previous
            // instance, not the matching one in the new collection.
            var selected = SelectedEmployee;
            SelectedEmployee = null;

            Employees = new ObservableCollection<EmployeeModel>(RepositoryAccess.Repo.GetAllObjects<EmployeeModel>(true));

            foreach (var employee in Employees)
            {
                employee.Repo = RepositoryAccess.Repo;
                if (selected != null && selected.ID == employee.ID)
                {
                    SelectedEmployee = selected;
                }
            }
        }

        /// <summary>
        /// Runs after every real selection change, so the delete button's enabled state follows the
        /// rule in DeleteCommand's CanExecute.
        /// </summary>
        protected virtual void SelectedSiteDidChange()
        {
            DeleteCommand.RaiseCanExecuteChanged();
        }

        public RelayCommand SaveCommand
        {
            // There is no CanExecute, so SelectedEmployee must not be null when this runs.
            // Example: a saved employee that keeps its own number passes, because
            // DoesEmployeeNrExist is true but no other list entry has that number. An unsaved
            // employee that reuses a stored number is refused.
            get { return _saveCommand ?? (_saveCommand = new RelayCommand(() =>
            {
                // If the number already belongs to another employee, the save is refused and the
                // selection is kept, so the user can change the number.
                if (RepositoryAccess.Repo.DoesEmployeeNrExist(SelectedEmployee.EmployeeNo)
                    && (!SelectedEmployee.IsSavedInDB
                        || Employees.Any(e => e.ID != SelectedEmployee.ID && e.EmployeeNo == SelectedEmployee.EmployeeNo)))
                {
                    System.Windows.Forms.MessageBox.Show(Resources.EmployeeNoAlreadyExists, "VelvaNix", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                    return;
                }
                SelectedEmployee.SaveToRepo(false);
                // Clearing the selection ends the edit; the Employees collection is not changed
                // here.
                SelectedEmployee = null;
            })); }
        }

        public RelayCommand CancelCommand
        {
            get { return _cancelCommand ?? (_cancelCommand = new RelayCommand(() => CancelCommandExecute())); }
        }

        protected virtual void CancelCommandExecute()
        {
            SelectedEmployee = null;
        }

        public RelayCommand DeleteCommand
        {
            get
            {
                // Enabled only for a selected employee that is already saved in the database, so a
                // new, unsaved one cannot be deleted.
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(() =>
                {
                    string caption = Resources.Delete;
                    string message = SelectedEmployee.FirstName + " " + SelectedEmployee.LastName + "\n\n" + Resources.ReallyDelete;
                    var messageResult = System.Windows.Forms.MessageBox.Show(message, caption, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question);
                    if (messageResult == System.Windows.Forms.DialogResult.No) return;

                    SelectedEmployee.DeleteFromRepo();
                    SelectedEmployee = null;
                }, () =>
                {
                    if (SelectedEmployee != null) return SelectedEmployee.IsSavedInDB;
                    return false;
                }));
            }
        }

        public RelayCommand NewEmployeeCommand
        {
            get
            {
                return _newEmployeeCommand ?? (_newEmployeeCommand = new RelayCommand(() =>
                {
                    // The new model is only the selection, not a member of Employees, and its
                    // number is the repository's next number as a string; because it is unsaved,
                    // DeleteCommand stays disabled for it.
                    SelectedEmployee = new EmployeeModel(RepositoryAccess.Repo)
                    {
                        EmployeeNo = RepositoryAccess.Repo.GetNextEmployeeNr().ToString()
                    };
                }));
            }
        }

        public RelayCommand OKCommand
        {
            get { return _okCommand ?? (_okCommand = new RelayCommand(() => 
            { 
                // The selection is cleared before CloseWindow is sent, so no employee remains
                // selected after closing.
                SelectedEmployee = null;
                MessengerInstance.Send<object>(new object(), ViewModelLocator.CloseWindow);
            })); }
            
        }

    }
}
