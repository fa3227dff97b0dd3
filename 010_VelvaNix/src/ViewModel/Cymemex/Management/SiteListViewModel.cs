/*
 * Builds the site list from all fireplaces of all customers in the decoded CYMEMEX file, when the
 * helper is valid and PcToInstrument exists. The site number is the fireplace's FireplaceId. Each
 * site subscribes to the base handler for site number changes.
 */
using ClientModels.Models;
using VelvaNix.Helper;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelvaNix.Model;
using VelvaNix.ViewModel.Management;

namespace VelvaNix.ViewModel.Cymemex.Management
{
    public class SiteListViewModel : VelvaNix.ViewModel.Management.SiteListViewModel
    {
        public SiteListViewModel(string messageToken) : base(messageToken)
        {
        }

        protected override void LoadSitesFromDataBase(SiteModel site = null)
        {
            if (CymemexHelper.IsValid)
            {
                if (CymemexEncoding.PcToInstrument != null)
                {
                    // Each load replaces the previous list entirely.
                    _sitesOriginal = new List<SiteModel>();

                    var fireplaces = CymemexEncoding.PcToInstrument.Customer
                        .SelectMany(c => c.Fireplace, (c, f) => new {Customer = c, Fireplace = f});

                    foreach (var fireplace in fireplaces)
                    {
                        // The fallback takes the whole address object, so a fireplace with its own
                        // address uses none of the customer's fields, even where its own fields
                        // are null.
                        var address = fireplace.Fireplace.Address ?? fireplace.Customer.Address;
                        var siteModel = new SiteModel
                        {
                            SiteNo = fireplace.Fireplace.FireplaceId,
                            FirstName = address.Name,
                            PostalCode = address.Postcode,
                            Street = address.Street,
                            Email = address.Email,
                            TelephoneNumber = address.Telephone,
                            City = address.City
                        };
                        siteModel.SiteNoChanged += OnCustomerOrSiteNoChanged;
                        _sitesOriginal.Add(siteModel);
                    }

                    // The collection view is created again so that the UI binds to the new Sites.
                    Sites = new ObservableCollection<SiteModel>(_sitesOriginal);
                    Collection = System.Windows.Data.CollectionViewSource.GetDefaultView(Sites);
                }
            }
        }

        protected override void OnSelectedCustomerChanged()
        {
            base.OnSelectedCustomerChanged();
        }

        protected override void OnSelectedSiteChanged()
        {
            base.OnSelectedSiteChanged();
        }
    }
}
