/*
 * Loads sites from the repository into a bindable list in one of four modes and builds the
 * matching header texts. The mode depends on the not-assigned flag and the selected customer.
 * Messenger registrations in the constructor switch the mode, reload the list or delete sites.
 * Each load rebuilds both the Sites collection and its default collection view. _sitesOriginal
 * keeps the unfiltered load, so search text filters from it and an empty search restores it.
 * Selecting a site forwards it on MessageToken and asks for its measurements.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ClientModels.Models;
using DatabaseClasses;
using GalaSoft.MvvmLight.Command;
using VelvaNix.Database;
using VelvaNix.Properties;
using ClientModels;
using ClientModels.Interfaces;

namespace VelvaNix.ViewModel.Management
{
    public class SiteListViewModel : SelectedCustomerAndSiteViewModel
    {
        /// <summary>
        /// True only after the LoadNotAssignedSites message; ReloadSites and any customer change
        /// set it back to false.
        /// </summary>
        private bool DoLoadNotAssignedSites { get; set; } = false;

        /// <summary>
        /// Unfiltered result of the last load; SearchText filters from this list, never from the
        /// current Sites.
        /// </summary>
        protected List<SiteModel> _sitesOriginal;

        private ObservableCollection<SiteModel> _sites;

        protected ICollectionView _collection;

        private string _header;

        private string _headerForButton;

        private RelayCommand _showAllSites;

        private RelayCommand _startSearchCommand;

        private bool _showSearchText;

        private string _searchText;

        public SiteListViewModel(string messageToken) : base(messageToken)
        {
            // A DataBaseUpdate reload uses the current mode and customer; the header is not
            // rebuilt here.
            MessengerInstance.Register<SiteModel>(this, "DataBaseUpdate", site => { LoadSitesFromDataBase(site); });

            MessengerInstance.Register<object>(this, ViewModelLocator.LoadNotAssignedSites, (obj) =>
            {
                DoLoadNotAssignedSites = true;
                LoadSitesFromDataBase();
                MakeHeader();
            });

            MessengerInstance.Register<object>(this, ViewModelLocator.ReloadSites, (obj) =>
            {
                // A string payload reloads only the view model whose MessageToken equals it; any
                // other payload, including null, reloads every listener.
                if (obj is string && (obj as string) != MessageToken) return;
                DoLoadNotAssignedSites = false;
                LoadSitesFromDataBase();
                MakeHeader();
            });

            MessengerInstance.Register<object>(this, ViewModelLocator.DeleteAllSites, (ignored) =>
            {
                DeletedSitesFromDatabase();
                LoadSitesFromDataBase();
            });

            LoadSitesFromDataBase();
            MakeHeader();
        }

        public ObservableCollection<SiteModel> Sites
        {
            get => _sites;
            set => Set(ref _sites, value);
        }

        public ICollectionView Collection
        {
            // Created on first read from the default view of Sites; loads and searches replace it
            // after replacing Sites, so the view follows the new collection.
            get => _collection ?? (_collection = CollectionViewSource.GetDefaultView(Sites));
            set => Set(ref _collection, value);
        }

        public string Header
        {
            get => _header;
            set => Set(ref _header, value);
        }

        public string HeaderForButton
        {
            get => _headerForButton;
            set => Set(ref _headerForButton, value);
        }

        protected virtual void LoadSitesFromDataBase(SiteModel site = null)
        {
            // Order matters: the not-assigned flag wins over any selected customer, then a missing
            // customer lists all sites, then a saved customer lists only its own.
            if (DoLoadNotAssignedSites)
            {
                _sitesOriginal = new List<SiteModel>(RepositoryAccess.Repo.GetAllSitesForCustomer<SiteModel>(0, false));
            }
            else if (SelectedCustomer == null)
            {
                _sitesOriginal = new List<SiteModel>(RepositoryAccess.Repo.GetAllObjects<SiteModel>(true));
            }
            else if (SelectedCustomer.IsSavedInDB)
            {
                _sitesOriginal =
                    new List<SiteModel>(RepositoryAccess.Repo.GetAllSitesForCustomer<SiteModel>(SelectedCustomer.ID, false));
            }
            else // this is for creation of new address
            {
                _sitesOriginal = new List<SiteModel>();
            }

            // A new collection replaces the old one instead of being refilled, so Collection is
            // reset to the new default view right after.
            Sites = new ObservableCollection<SiteModel>(_sitesOriginal);
            Collection = CollectionViewSource.GetDefaultView(Sites);

            InitSitesWithRepo(OnCustomerOrSiteNoChanged);
        }

        protected void InitSitesWithRepo(System.Action onCustomerOrSiteNoChanged = null)
        {
            foreach (SiteModel site in Sites)
            {
                // otherwise database changes are not saved
                site.Repo = RepositoryAccess.Repo;
                // With the default null argument the event gains no handler, but the repository
                // and customer are still set.
                site.SiteNoChanged += onCustomerOrSiteNoChanged;
                site.LoadCustomer();
            }
        }


        #region Database Handling

        void DeletedSitesFromDatabase()
        {
            // Asks for confirmation only when the list shows at least one site; an empty or null
            // list deletes nothing.
            if (Sites != null && Sites.Count > 0)
            {
                MessageBoxResult res = MessageBox.Show(Resources.ReallyDelete, Resources.Delete, MessageBoxButton.YesNo,
                    MessageBoxImage.Question);
                if (res == MessageBoxResult.Yes)
                {
                    int count = RepositoryAccess.Repo.DeleteAll<SiteModel>();
                    // Reports and reloads only when the repository returns a positive count; zero
                    // leaves the list as it was.
                    if (count > 0)
                    {
                        MessageBox.Show($"{count} {Resources.SitesDeleted}");
                        LoadSitesFromDataBase();
                    }
                }
            }
        }

        #endregion

        #region Header

        private void MakeHeader()
        {
            if (DoLoadNotAssignedSites)
            {
                Header = $"{Resources.NotAssignedSites} ({Sites?.Count ?? 0})";
                HeaderForButton = Resources.NotAssignedSites;
            }
            else if (SelectedCustomer == null)
            {
                // Counts Sites at the time of the call, or 0 when it is null; with no customer and
                // three loaded sites the header is the AllSites text followed by (3).
                Header = $"{Resources.AllSites} ({Sites?.Count ?? 0})";
                HeaderForButton = Resources.AllSites;
            }
            else if (SelectedCustomer.IsSavedInDB)
            {
                // The customer's name goes only into HeaderForButton; Header carries the count and
                // ends with a colon.
                HeaderForButton = Resources.Sites + " " + Resources.ForCustomer + " " +
                                  SelectedCustomer.GetNameForAddress();
                Header = $"{Resources.Sites} ({Sites?.Count ?? 0}) {Resources.ForCustomer}:";
            }
            else // this is for creation of new address
            {
                Header = Resources.CreateNewCustomer;
                HeaderForButton = "???????????????????????";
            }

        }

        #endregion

        /// <summary>
        /// A null customer clears not-assigned mode and reloads all sites and the header.
        /// </summary>
        protected override void OnSelectedCustomerChanged()
        {
            base.OnSelectedCustomerChanged();
            // Clearing the flag before reloading sends both the load and the header through the
            // customer-based branches.
            DoLoadNotAssignedSites = false;
            LoadSitesFromDataBase();
            MakeHeader();
        }

        protected override void OnSelectedSiteChanged()
        {
            base.OnSelectedSiteChanged();
            if (SelectedSite != null)
            {
                // Removing before adding keeps a single subscription when the site was already
                // wired by InitSitesWithRepo.
                SelectedSite.SiteNoChanged -= OnCustomerOrSiteNoChanged;
                SelectedSite.SiteNoChanged += OnCustomerOrSiteNoChanged;
                // The chosen site goes out on MessageToken, followed by a LoadMeasurements
                // message; a null selection sends neither.
                MessengerInstance.Send<SiteModel>(SelectedSite, MessageToken);

                MessengerInstance.Send<object>(new object(), ViewModelLocator.LoadMeasurements);
            }
        }

        #region Commands

        /// <summary>
        /// Sends a null customer on MessageToken and is enabled only while the loaded list has at
        /// least one site.
        /// </summary>
        public RelayCommand ShowAllSites =>
            _showAllSites ?? (_showAllSites = new RelayCommand(
                () => MessengerInstance.Send<CustomerModel>(null, MessageToken),
                () => _sites != null && _sites.Count > 0
                ));

        public RelayCommand StartSearchCommand =>
            _startSearchCommand ?? (_startSearchCommand = new RelayCommand(() => ShowSearchText = !ShowSearchText,
                false));


        public bool ShowSearchText
        {
            get => _showSearchText;
            set
            {
                Set(ref _showSearchText, value);
                if (!_showSearchText) SearchText = string.Empty;
            }
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Filtering runs only when Set reports a real change, so assigning the same text
                // again keeps the current Sites.
                if (Set(ref _searchText, value))
                {
                    if (!string.IsNullOrEmpty(_searchText))
                    {
                        // A site matches when any of these fields contains the text, ignoring
                        // case; for "ber", a City of "Berlin" matches because "BERLIN" contains
                        // "BER". The filtered items are the same SiteModel objects, so their
                        // repository and event wiring stay in place.
                        var filteredList =
                            _sitesOriginal.Where(s => StringCompare(s.SiteName, _searchText) ||
                                                      StringCompare(s.SiteNo, _searchText) ||
                                                      StringCompare(s.FirstName, _searchText) ||
                                                      StringCompare(s.LastName, _searchText) ||
                                                      StringCompare(s.PostalCode, _searchText) ||
                                                      StringCompare(s.City, _searchText) ||
                                                      StringCompare(s.GetStreetAndNumber(),
                                                          _searchText));

                        Sites = new ObservableCollection<SiteModel>(filteredList.ToArray());
                    }
                    else
                    {
                        Sites = new ObservableCollection<SiteModel>(_sitesOriginal);
                    }
                    Collection = CollectionViewSource.GetDefaultView(Sites);
                }
            }
        }

        private static bool StringCompare(string originalText, string searchText)
        {
            // Upper-cases both sides with the invariant culture; a null field counts as no match
            // instead of throwing.
            return originalText?.ToUpperInvariant().Contains(searchText.ToUpperInvariant()) == true;
        }

        #endregion

    }
}
