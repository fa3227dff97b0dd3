/*
 * Loads and shows sites in one of three modes: sites without a customer, all sites, or the sites
 * of the selected customer. Messenger tokens switch modes, reload the list or delete every site,
 * and a change of customer also reloads. _sitesOriginal keeps the full loaded list, while Sites is
 * the shown copy that a search may have filtered. Choosing a site forwards it under MessageToken
 * and then requests its measurements.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using GalaSoft.MvvmLight.Command;

using DatabaseClasses;
using VelvaNix.DataBase;

using ClientModels;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;
using System.Windows;

namespace VelvaNix.ViewModel
{
    public class SiteListViewModel : SelectedCustomerAndSiteViewModel
    {
        #region Properties


        private string _header;

        public string Header
        {
            get { return _header; }
            set { Set(ref _header, value); }
        }

        private string _headerForButton;

        public string HeaderForButton
        {
            get { return _headerForButton; }
            set { Set(ref _headerForButton, value); }
        }


        /// <summary>
        /// Load no sites with given customer ID. Only sites where there is no customer.
        /// </summary>
        private bool DoLoadNotAssignedSites { get; set; } = false;

        /// <summary>
        /// Picks the header text with the same priority as LoadSitesFromDataBase and counts Sites,
        /// or uses 0 when the list is null. Call it after loading so the count is current. A
        /// customer not yet saved gets the create-customer header.
        /// </summary>
        private void MakeHeader()
        {
            if (DoLoadNotAssignedSites)
            {
                Header = VelvaNix.Properties.Resources.NotAssignedSites  + " (" + (Sites?.Count ?? 0) + ")";
                HeaderForButton = Properties.Resources.NotAssignedSites;
            }
            else if (SelectedCustomer == null)
            {
                Header = VelvaNix.Properties.Resources.AllSites + " (" + (Sites?.Count ?? 0) + ")";
                HeaderForButton = VelvaNix.Properties.Resources.AllSites;
            }
            else if (SelectedCustomer.IsSavedInDB)
            {
                HeaderForButton = VelvaNix.Properties.Resources.Sites + " " + VelvaNix.Properties.Resources.ForCustomer + " " + SelectedCustomer.GetNameForAddress();
                Header = VelvaNix.Properties.Resources.Sites + " (" + (Sites?.Count ?? 0) + ") " + VelvaNix.Properties.Resources.ForCustomer + ":";
            }
            else
            {
                Header = VelvaNix.Properties.Resources.CreateNewCustomer;
                HeaderForButton = "???????????????????????";
            }
        }



        private ObservableCollection<SiteModel> _sites;

        /// <summary>
        /// Full result of the last load. Searches always filter this list, not the shown Sites, so
        /// clearing the search brings back every loaded site.
        /// </summary>
        private List<SiteModel> _sitesOriginal;

        public ObservableCollection<SiteModel> Sites
        {
            get
            {
                return _sites;
            }
            set
            {
                Set(ref _sites, value);

            }
        }

        /// <summary>
        /// Backing field of Collection. Each load sets it to the default view of the new Sites.
        /// </summary>
        protected ICollectionView _collection;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the SiteListViewModel class.
        /// </summary>
        public SiteListViewModel(string messageToken) : base(messageToken)
        {
            // Any SiteModel sent under "DataBaseUpdate" reloads the list in its current mode, but
            // the header is not rebuilt.
            MessengerInstance.Register<SiteModel>(this, "DataBaseUpdate", site =>
            LoadSitesFromDataBase()
            );
            MessengerInstance.Register<object>(this, ViewModelLocator.LoadNotAssignedSites, obj =>
            {
                DoLoadNotAssignedSites = true;
                LoadSitesFromDataBase();
                MakeHeader();
            }
            );

            MessengerInstance.Register<object>(this, ViewModelLocator.ReloadSites, obj =>
            {
                // A string payload limits the reload to the view whose MessageToken matches it,
                // while any other payload reloads every listener. Each reload leaves the
                // not-assigned mode.
                if(obj is string && obj as string != MessageToken) return;
                DoLoadNotAssignedSites = false;
                LoadSitesFromDataBase();
                MakeHeader();
            });

            // The delete step asks for confirmation, and the list is reloaded afterwards even when
            // nothing was deleted.
            MessengerInstance.Register<object>(this, ViewModelLocator.DeleteAllSites, ignored =>
            {
                DeletedSitesFromDatabase();
                LoadSitesFromDataBase();
            });

            LoadSitesFromDataBase();
            MakeHeader();
        }

        /// <summary>
        /// Reads sites by mode: customer ID 0 for sites without a customer, all objects when no
        /// customer is selected, the customer's sites when it is saved, and an empty list for an
        /// unsaved customer. Each load replaces Sites and its view, so any search filter is dropped
        /// while SearchText keeps its text.
        /// </summary>
        protected virtual void LoadSitesFromDataBase()
        {
            if (DoLoadNotAssignedSites)
            {
                _sitesOriginal = new List<SiteModel>(RepositoryAccess.Repo.GetAllSitesForCustomer<SiteModel>(0, false));
            }
            else if (SelectedCustomer == null)
            {
                _sitesOriginal = new List<SiteModel>(RepositoryAccess.Repo.GetAllObjects<SiteModel>(true));
            }
            else
            {
                if (SelectedCustomer.IsSavedInDB)
                {
                    _sitesOriginal = new List<SiteModel>(RepositoryAccess.Repo.GetAllSitesForCustomer<SiteModel>(SelectedCustomer.ID, false));
                }
                else
                {
                    _sitesOriginal = new List<SiteModel>();
                }
            }

            Sites =
                new ObservableCollection<SiteModel>(_sitesOriginal);
            
            Collection = CollectionViewSource.GetDefaultView(Sites);

            // Each loaded site receives the shared repository before LoadCustomer runs, and the
            // site-number change handler is attached on every load.
            foreach (SiteModel site in Sites)
            {
                site.Repo = VelvaNix.DataBase.RepositoryAccess.Repo;
                site.SiteNoChanged += OnCustomerOrSiteNoChanged;
                site.LoadCustomer();
            }
        }

        /// <summary>
        /// Runs only when sites are shown and the user answers Yes. DeleteAll removes every
        /// SiteModel in the repository, not only the listed ones, and the returned count is
        /// reported when it is above zero.
        /// </summary>
        private void DeletedSitesFromDatabase()
        {
            if (Sites != null && Sites.Count > 0)
            {
                var result = MessageBox.Show(VelvaNix.Properties.Resources.ReallyDelete, VelvaNix.Properties.Resources.Delete, MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    var no = DataBase.RepositoryAccess.Repo.DeleteAll<SiteModel>();
                    if (no > 0)
                    {
                        MessageBox.Show(no + " " + VelvaNix.Properties.Resources.SitesDeleted);
                        LoadSitesFromDataBase();
                    }
                }
            }
        }
        #endregion

        #region Selected Site
        /// <summary>
        /// Created lazily from Sites on first read and replaced on each load. Search results assign
        /// only Sites, not this view.
        /// </summary>
        public ICollectionView Collection
        {
            get
            {
                if (_collection == null)
                {
                    _collection = CollectionViewSource.GetDefaultView(Sites);
                }
                return _collection;
            }
            set
            {
                Set(ref _collection, value);
            }
        }

        /// <summary>
        /// Any customer change leaves the not-assigned mode. A null customer does not reload here,
        /// so the previous list stays until a reload message arrives.
        /// </summary>
        protected override void SelectedCustomerDidChange()
        {
            base.SelectedCustomerDidChange();
            DoLoadNotAssignedSites = false;
            if (SelectedCustomer != null)
            {
                LoadSitesFromDataBase();
                MakeHeader();
            }
        }

        protected override void SelectedSiteDidChange()
        {
            base.SelectedSiteDidChange();
            if (SelectedSite != null)
            {
                // Hooks the change handler onto the chosen site, publishes the site under
                // MessageToken, and only then requests the measurements.
                SelectedSite.SiteNoChanged += OnCustomerOrSiteNoChanged;

                MessengerInstance.Send(SelectedSite, MessageToken);
                MessengerInstance.Send(new object(), ViewModelLocator.LoadMeasurements);
            }
        }

        #endregion

        #region ShowAllSites

        private RelayCommand _showAllSites;

        public RelayCommand ShowAllSites
        {
            get
            {
                return _showAllSites
                    ?? (_showAllSites = new RelayCommand(
                    ShowAllSitesExecute,
                    ShowAllSitesCanExecute));
            }
        }

        /// <summary>
        /// The command is enabled only while the shown list holds at least one site. Its action
        /// sends a null CustomerModel under MessageToken.
        /// </summary>
        private bool ShowAllSitesCanExecute()
        {
            return _sites != null && _sites.Count > 0;
        }

        private void ShowAllSitesExecute()
        {
            MessengerInstance.Send((CustomerModel)null, MessageToken);
        }

        #endregion

        #region Search

        private RelayCommand _startSearchCommand;

        public RelayCommand StartSearchCommand
        {
            get
            {
                return _startSearchCommand
                    ?? (_startSearchCommand = new RelayCommand(
                    StartSearchExecute));
            }
        }

        private void StartSearchExecute()
        {
            // Toggles the search box. Hiding it clears SearchText, which restores the full list.
            ShowSearchText = !ShowSearchText;
        }

        private bool _showSearchText = false;

        public bool ShowSearchText
        {
            get
            {
                return _showSearchText;
            }
            set
            {
                Set(ref _showSearchText, value);
                if(_showSearchText == false)
                {
                    SearchText = string.Empty;
                }
            }
        }

        private string _searchText;

        public string SearchText
        {
            get {
                return _searchText;
            }
            set {
                // Filtering runs only when the value actually changes. The upper-cased text is
                // matched against the upper-cased name, number, first name, last name, postal
                // code, city and street with number, and null fields never match. For example,
                // "ber" keeps a site whose city contains "BER". Empty or null text shows
                // _sitesOriginal again.
                if (Set(ref _searchText, value))
                {
                    if (!string.IsNullOrEmpty(_searchText))
                    {
                        var searchfor = _searchText.ToUpperInvariant();
                        IEnumerable<SiteModel> result =
                            from s in _sitesOriginal
                            where s.SiteName?.ToUpperInvariant().Contains(searchfor) == true ||
                                  s.SiteNo?.ToUpperInvariant().Contains(searchfor) == true ||
                                  s.FirstName?.ToUpperInvariant().Contains(searchfor) == true ||
                                  s.LastName?.ToUpperInvariant().Contains(searchfor) == true ||
                                  s.PostalCode?.ToUpperInvariant().Contains(searchfor) == true ||
                                  s.City?.ToUpperInvariant().Contains(searchfor) == true ||
                                  s.GetStreetAndNumber().ToUpperInvariant().Contains(searchfor)
                            select s;
                        Sites = new ObservableCollection<SiteModel>(result.ToArray());
                    }
                    else
                    {
                        Sites = new ObservableCollection<SiteModel>(_sitesOriginal);
                    }
                }
            }
        }

        #endregion

    }
}
