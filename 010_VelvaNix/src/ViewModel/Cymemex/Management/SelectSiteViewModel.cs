/*
 * Lists the sites from the decoded CYMEMEX file for selection, either for all customers or only
 * for SelectedCustomer. Each customer and fireplace pair becomes an Import, and GetSites turns it
 * into a SiteModel whose address fields are read one by one through reflection. Every site reports
 * selection changes through the messenger on the DataBaseUpdate token, and after a full load the
 * select-all command selects all sites.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using ClientModels.Models;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.DADEx.Types;
using SELROVIA.ClientModels.Model.CustomerMeasurementInfo;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Model;
using VelvaNix.ViewModel.Management;

namespace VelvaNix.ViewModel.Cymemex.Management
{
    public class SelectSiteViewModel : VelvaNix.ViewModel.Management.SelectSiteViewModel
    {
        public SelectSiteViewModel(string messageToken) : base(messageToken)
        {

        }

        protected override void LoadSitesFromDataBase(SiteModel site = null)
        {
            // A single site is added at most once, and the displayed collection is not rebuilt in
            // this branch.
            if (site != null)
            {
                if (_sitesOriginal.Contains(site))
                {
                    return;
                }

                _sitesOriginal.Add(site);
            }
            else
            {
                if (CymemexHelper.IsValid)
                {
                    if (CymemexEncoding.PcToInstrument != null)
                    {
                        if (SelectedCustomer == null)
                        {
                            var fireplaces = CymemexEncoding.PcToInstrument.Customer
                                .SelectMany(c => c.Fireplace, (c, f) => new Import(c, f));

                            _sitesOriginal = GetSites(fireplaces);
                        }
                        else
                        {
                            var fireplaces = CymemexEncoding.PcToInstrument.Customer
                                .Where(c => c.CustomerId == SelectedCustomer.CustomerNo)
                                .SelectMany(c => c.Fireplace, (c, f) => new Import(c, f));

                            _sitesOriginal = GetSites(fireplaces);
                        }
                    }

                    // This runs whenever the helper is valid, so without file data the previous
                    // _sitesOriginal list is shown again.
                    Sites = new ObservableCollection<SiteModel>(_sitesOriginal);
                    Collection = CollectionViewSource.GetDefaultView(Sites);
                    SelectAllSitesCommand.Execute(null);
                }
            }
        }

        private List<SiteModel> GetSites(IEnumerable<Import> fireplaces)
        {
            var sites = new List<SiteModel>();
            foreach (var import in fireplaces)
            {
                // Here address only supplies the property names through nameof; the values come
                // from NewMethod.
                var address = import.Fireplace.Address ?? import.Customer.Address;
                var site = new SiteModel
                {
                    SiteNo = SELROVIA_FireplaceId(import),
                    FirstName = NewMethod(import, nameof(address.Name)),
                    PostalCode = NewMethod(import, nameof(address.Postcode)),
                    Street = NewMethod(import, nameof(address.Street)),
                    Email = NewMethod(import, nameof(address.Email)),
                    TelephoneNumber = NewMethod(import, nameof(address.Telephone)),
                    City = NewMethod(import, nameof(address.City))
                };
                site.SiteSelectedChanged += OnSiteSelectedChanged;
                sites.Add(site);
            }

            return sites;
        }

        /// <summary>
        /// Reads the named property from the fireplace address and, if the value is null or that
        /// address is missing, from the customer address. Each field falls back on its own: a
        /// fireplace with a street but no email gets its own street and the customer's email.
        /// </summary>
        private static string NewMethod(Import import, string property)
        {
            var fireplace = import.Fireplace.Address?.GetType().GetProperty(property);
            var customer = import.Customer.Address?.GetType().GetProperty(property);
            return (string)fireplace?.GetValue(import.Fireplace.Address) ??
                   (string)customer?.GetValue(import.Customer.Address);
        }

        /// <summary>
        /// Builds the site number from the customer id and the fireplace number; for example, K7
        /// and 2 give "K7@2".
        /// </summary>
        private static string SELROVIA_FireplaceId(Import import)
        {
            return import.Customer.CustomerId + "@" + import.Fireplace.FireplaceNumber;
        }

        private void OnSiteSelectedChanged(SiteModel site)
        {
            MessengerInstance.Send(site, "DataBaseUpdate");
        }
    }

    /// <summary>
    /// Pairs a fireplace with its customer, so that the address fallback and the site number can
    /// use both.
    /// </summary>
    public struct Import
    {
        public FireplaceType Fireplace { get; }
        public CustomerType Customer { get; }

        public Import(CustomerType customer, FireplaceType fireplace)
        {
            Customer = customer;
            Fireplace = fireplace;
        }
    }
}
