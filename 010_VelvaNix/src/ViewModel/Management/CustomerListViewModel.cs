/*
 * Maintains the customer list for the management views. It loads every customer from the
 * repository into a master list and copies that list into the bound Customers collection, which
 * the search text then narrows. Messenger registrations made in the constructor reload the list on
 * "DataBaseUpdate" and run a confirmed delete-all on the DeleteAllCustomers token. Each reload
 * attaches the repository and the number-change handler to every customer and restores the
 * previous selection by ID. Selection changes are broadcast on the view model's message token. The
 * commands create a new customer, clear the selection so all sites are shown, or toggle the search
 * box.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ClientModels.Models;
using System.Windows;
using System.Collections.Generic;
using System.Linq;
using VelvaNix.Database;
using VelvaNix.Properties;
using VelvaNix.Model;

namespace VelvaNix.ViewModel.Management
{
    public class CustomerListViewModel : SelectedCustomerViewModel
    {
        /// <summary>
        /// Holds the full result of the last database load. SearchText always filters from this
        /// list rather than from Customers, so clearing the search brings back every customer.
        /// </summary>
        protected List<CustomerModel> _customersOriginal;
        private string _header = Resources.AllCustomers;
        private ObservableCollection<CustomerModel> _customers;
        private bool _showSearchText;
        private string _searchText;
        private ICommand _newCustomerCommand;
        private RelayCommand _showAllSitesCommand;
        private RelayCommand _startSearchCommand;

        public CustomerListViewModel(string messageToken) : base(messageToken)
        {
            // The payload is ignored, so any CustomerModel sent on this token causes a full
            // reload.
            MessengerInstance.Register<CustomerModel>(this, "DataBaseUpdate", ignored => LoadCustomersFromDataBase());
            MessengerInstance.Register<object>(this, ViewModelLocator.DeleteAllCustomers, ignored =>
            {
                DeleteCustomersFromDatabase();
            });
            // Loading here fills the list before the view first binds to it.
            LoadCustomersFromDataBase();
        }

        public string Header
        {
            get { return _header; }
            set { Set(ref _header, value); }
        }

        public ObservableCollection<CustomerModel> Customers
        {
            get { return _customers; }
            set
            {
                Set(ref _customers, value);
            }
        }

        public bool ShowSearchText
        {
            get { return _showSearchText; }
            set
            {
                Set(ref _showSearchText, value);
                // Hiding the search box clears the text, and through SearchText's setter that
                // restores the unfiltered list.
                if(!_showSearchText)
                {
                    SearchText = string.Empty;
                }
            }
        }
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                // Set returns false when the text is unchanged, so typing the same value again
                // does no filtering.
                if(Set(ref _searchText, value))
                {
                    if (!string.IsNullOrEmpty(_searchText))
                    {
                        // Both sides are uppercased with the invariant culture, so matching
                        // ignores case; for example "ber" matches a city of "Berlin". A null
                        // company, name, postal code or city counts as no match.
                        string searchfor = _searchText.ToUpperInvariant();
                        var result = from c in _customersOriginal
                                     where (c.CompanyName?.ToUpperInvariant().Contains(searchfor) ?? false)
                                        || (c.FirstName?.ToUpperInvariant().Contains(searchfor) ?? false)
                                        || (c.LastName?.ToUpperInvariant().Contains(searchfor) ?? false)
                                        || (c.PostalCode?.ToUpperInvariant().Contains(searchfor) ?? false)
                                        || (c.City?.ToUpperInvariant().Contains(searchfor) ?? false)
                                        || c.GetStreetAndNumber().ToUpperInvariant().Contains(searchfor)
                                     select c;
                        // A new collection replaces the bound one instead of being edited item by
                        // item, so the view is notified once per search.
                        Customers = new ObservableCollection<CustomerModel>(result.ToArray());
                    }
                    else
                    {
                        Customers = new ObservableCollection<CustomerModel>(_customersOriginal);
                    }
                }
            }
        }

        protected virtual void LoadCustomersFromDataBase()
        {
            // The old customer objects are about to be replaced, so the selection is remembered
            // and cleared. The loop below then selects the new instance that has the same ID.
            var selectedcustomer = SelectedCustomer;
            SelectedCustomer = null;
            _customersOriginal = new List<CustomerModel>(RepositoryAccess.Repo.GetAllObjects<CustomerModel>(true));
            Customers = new ObservableCollection<CustomerModel>(_customersOriginal);

            foreach (var customer in Customers)
            {
                // Every freshly loaded customer gets the repository and the number-change handler;
                // objects from earlier loads are not reused.
                customer.Repo = RepositoryAccess.Repo;
                customer.CustomerNoChanged += OnCustomerOrSiteNoChanged;
                if (selectedcustomer != null && selectedcustomer.ID == customer.ID)
                {
                    SelectedCustomer = customer;
                }
            }
            // Appends the count in parentheses to the title, so a load of 12 customers shows
            // "(12)" after the label.
            Header = $"{Resources.AllCustomers} ({Customers?.Count ?? 0})";
        }

        protected virtual void DeleteCustomersFromDatabase()
        {

            // No prompt appears when the shown list is empty. When it does run, the delete removes
            // all customers in the repository, not just those matching the current search.
            if (Customers != null && Customers.Count > 0)
            {
                var result = MessageBox.Show(Resources.ReallyDelete, Resources.Delete, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    var deleted = RepositoryAccess.Repo.DeleteAll<CustomerModel>();
                    // The list is reloaded and a count reported only if something was removed; a
                    // result of zero leaves everything as it is.
                    if (deleted > 0)
                    {
                        MessageBox.Show($"{deleted} {Resources.CustomersDeleted}");
                        LoadCustomersFromDataBase();
                    }
                }
            }
        }

        protected override void OnSelectedCustomerChanged()
        {
            base.OnSelectedCustomerChanged();
            // Sends the selection, which may be null, on the shared token so that other view
            // models registered on it follow the choice.
            MessengerInstance.Send(SelectedCustomer, MessageToken);
        }

        public ICommand NewCustomerCommand
        {
            get
            {
                return _newCustomerCommand ??
                       (_newCustomerCommand = new RelayCommand(() =>
                       {
                           // Creates an unsaved customer numbered from the repository's next
                           // customer number.
                           SelectedCustomer = new CustomerModel(RepositoryAccess.Repo)
                           {
                               CustomerNo = RepositoryAccess.Repo.GetNextCustomerNr().ToString()
                           };
                           OnCustomerOrSiteNoChanged();
                       },()=> RepositoryAccess.Repo.GetAllObjects<CustomerModel>(true).Count() < LicenseLimitationModel.MaxCountCustomers));
            }
        }

        public RelayCommand ShowAllSitesCommand
        {
            get
            {
                return _showAllSitesCommand ??
                       (_showAllSitesCommand = new RelayCommand(() =>
                       {
                           MessengerInstance.Send<CustomerModel>(null, MessageToken);        // to deselect in the list below
                           MessengerInstance.Send<object>(MessageToken, ViewModelLocator.ReloadSites);
                       }));
            }
        }

        /// <summary>
        /// Each execution flips the flag, and hiding the box also clears the search through
        /// ShowSearchText.
        /// </summary>
        public RelayCommand StartSearchCommand => _startSearchCommand ?? (_startSearchCommand = new RelayCommand(() => ShowSearchText = !ShowSearchText));
    }
}
