/*
 * Keeps a list of customers read from the repository, narrows it by a case-insensitive search
 * text, and sends the selected customer to other view models under the message token given to the
 * constructor. The list is loaded when the view model is built, again whenever a "DataBaseUpdate"
 * message arrives, and after all customers are deleted. Each load rebuilds the unfiltered copy and
 * the displayed collection, puts back the earlier selection by ID, and updates the header count.
 * Search filters work on the unfiltered copy, so typing never reads the repository again.
 */
using ClientModels;
using VelvaNix.DataBase;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VelvaNix.Model;

namespace VelvaNix.ViewModel
{
    public class CustomerListViewModel : SelectedCustomerViewModel
    {
        /// <summary>
        /// Unfiltered result of the last load. Every search filter starts from this copy, and only
        /// LoadCustomersFromDataBase replaces it.
        /// </summary>
        private List<CustomerModel> _customersOriginal;
        /// <summary>
        /// Displayed collection. It is replaced with a new instance on each load or filter change
        /// rather than edited in place, so Set raises a change for the binding.
        /// </summary>
        private ObservableCollection<CustomerModel> _customers;

        private ICommand _newCustomerCommand;
        private RelayCommand _showAllSitesCommand;
        private RelayCommand _startSearchCommand;

        private bool _showSearchText;

        private string _header = Properties.Resources.AllCustomers;
        private string _searchText;

        public CustomerListViewModel(string messageToken) : base(messageToken)
        {
            // Any CustomerModel sent with this token triggers a full reload. The payload itself is
            // ignored.
            MessengerInstance.Register<CustomerModel>(this, "DataBaseUpdate",
                ignored => LoadCustomersFromDataBase());

            MessengerInstance.Register<object>(this, ViewModelLocator.DeleteAllCustomers,
                ignored => { DeleteCustomersFromDatabase(); });

            LoadCustomersFromDataBase();
        }

        private void LoadCustomersFromDataBase()
        {
            // The earlier selection is kept so it can be matched against the loaded customers.
            // Matching is by ID, not by reference.
            CustomerModel oldSelectedCustomer = SelectedCustomer;

            // Clearing first means the selection stays null if the old customer no longer exists,
            // for example after it was deleted.
            SelectedCustomer = null;

            _customersOriginal = new List<CustomerModel>(RepositoryAccess.Repo.GetAllObjects<CustomerModel>(true));
            Customers = new ObservableCollection<CustomerModel>(_customersOriginal);

            foreach (CustomerModel customer in Customers)
            {
                customer.Repo = RepositoryAccess.Repo;

                // Each loaded customer is hooked up so that a change of its customer number
                // reaches OnCustomerOrSiteNoChanged in the base class.
                customer.CustomerNoChanged += OnCustomerOrSiteNoChanged;

                if (oldSelectedCustomer != null && oldSelectedCustomer.ID == customer.ID)
                {
                    SelectedCustomer = customer;
                }
            }

            // The header counts every loaded customer. With 12 loaded, it reads the AllCustomers
            // text followed by " (12)". SearchText filtering does not change the header.
            Header = Properties.Resources.AllCustomers + " (" + (Customers?.Count ?? 0) + ")";
        }

        private void DeleteCustomersFromDatabase()
        {
            // An empty displayed list shows no prompt. The list is reloaded only when at least one
            // row was actually deleted.
            if (Customers != null && Customers.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show(
                    Properties.Resources.ReallyDelete, Properties.Resources.Delete, 
                    MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    int countDeletedCustomers = RepositoryAccess.Repo.DeleteAll<CustomerModel>();
                    if (countDeletedCustomers > 0)
                    {
                        MessageBox.Show(countDeletedCustomers + " " + Properties.Resources.CustomersDeleted);
                        LoadCustomersFromDataBase();
                    }
                }
            }
        }

        public string Header
        {
            get => _header;
            set => Set(ref _header, value);
        }

        public ObservableCollection<CustomerModel> Customers
        {
            get => _customers;
            set => Set(ref _customers, value);
        }

        protected override void SelectedCustomerDidChange()
        {
            base.SelectedCustomerDidChange();
            // Every change of selection, including to null, is sent to receivers registered under
            // this view model's token.
            MessengerInstance.Send(SelectedCustomer, MessageToken);
        }

        #region NewCustomerCommand

        public ICommand NewCustomerCommand => _newCustomerCommand ??
                                              (_newCustomerCommand =
                                                  new RelayCommand(NewCustomerExecute, NewCustomerCanExecute));

        private bool NewCustomerCanExecute()
        {
            // Compares against the displayed collection. For example, with MaxCountCustomers at
            // 100 and 100 entries shown, the command is disabled.
            return Customers.Count < LicenseLimitationModel.MaxCountCustomers; // NewCustomer is only allowed if not LimitExceeded
        }

        private void NewCustomerExecute()
        {
            // The new customer is not added to the list. It only becomes the selection, which
            // sends it out through SelectedCustomerDidChange. Its number comes from the
            // repository's next-number counter.
            SelectedCustomer = new CustomerModel(RepositoryAccess.Repo)
            {
                CustomerNo = RepositoryAccess.Repo.GetNextCustomerNr().ToString(),
            };
            OnCustomerOrSiteNoChanged();
        }

        #endregion

        #region ShowAllSitesCommand

        public RelayCommand ShowAllSitesCommand => _showAllSitesCommand ??
                                                   (_showAllSitesCommand = new RelayCommand(ShowAllSites));

        private void ShowAllSites()
        {
            // A null is sent first to clear the selection for listeners on the token. ReloadSites
            // then receives the token as its payload.
            MessengerInstance.Send<CustomerModel>(null, MessageToken);
            MessengerInstance.Send<object>(MessageToken, ViewModelLocator.ReloadSites);
        }

        #endregion

        #region StartSearchCommand

        public RelayCommand StartSearchCommand => _startSearchCommand ?? (_startSearchCommand =
                                                      new RelayCommand(StartSearchExecute));

        private void StartSearchExecute()
        {
            ShowSearchText = !ShowSearchText;
        }

        /// <summary>
        /// ShowSearchText
        /// </summary>
        public bool ShowSearchText
        {
            get => _showSearchText;

            set
            {
                Set(ref _showSearchText, value);

                // Hiding the search box empties SearchText, and that restores the full unfiltered
                // list.
                if (!_showSearchText)
                {
                    // reset searchtext
                    SearchText = string.Empty;
                }
            }
        }

        /// <summary>
        /// SearchText
        /// </summary>
        public string SearchText
        {
            get => _searchText;

            set
            {
                // Set returns false when the value is unchanged, so filtering runs only on a real
                // change.
                if (Set(ref _searchText, value))
                {
                    if (!string.IsNullOrEmpty(_searchText))
                    {
                        // Both sides are upper-cased so the match ignores case. For example, "ber"
                        // becomes "BER" and matches a City of "Berlin" ("BERLIN"). Null name,
                        // postal-code and city fields are skipped.
                        string searchfor = _searchText.ToUpperInvariant();

                        var customers = from c in _customersOriginal
                                        where (c.CompanyName != null && c.CompanyName.ToUpperInvariant().Contains(searchfor)) ||
                                        (c.FirstName != null && c.FirstName.ToUpperInvariant().Contains(searchfor)) ||
                                        (c.LastName != null && c.LastName.ToUpperInvariant().Contains(searchfor)) ||
                                        (c.PostalCode != null && c.PostalCode.ToUpperInvariant().Contains(searchfor)) ||
                                        (c.City != null && c.City.ToUpperInvariant().Contains(searchfor)) ||
                                        (c.GetStreetAndNumber().ToUpperInvariant().Contains(searchfor))
                                        select c;

                        // ToArray runs the query once, so the displayed collection does not
                        // re-evaluate it later.
                        Customers = new ObservableCollection<CustomerModel>(customers.ToArray());
                    }
                    else
                    {
                        // refresh filter
                        Customers = new ObservableCollection<CustomerModel>(_customersOriginal);
                    }
                }
            }
        }

        #endregion
    }
}
