/*
 * Builds the customer list from the decoded CYMEMEX file instead of the database. When the helper
 * is valid and PcToInstrument exists, each file customer becomes a CustomerModel. The list is kept
 * in _customersOriginal, shown through Customers, and counted in the header.
 */
using ClientModels.Models;
using SELROVIA.ClientModels.Model.CustomerMeasurementInfo;
using VelvaNix.Helper;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelvaNix.Model;
using VelvaNix.ViewModel.Management;

namespace VelvaNix.ViewModel.Cymemex.Management
{
    public class CustomerListViewModel : VelvaNix.ViewModel.Management.CustomerListViewModel
    {
        public CustomerListViewModel(string messageToken) : base(messageToken)
        {
        }

        /// <summary>
        /// The body is empty, so deleting customers has no effect on this list.
        /// </summary>
        protected override void DeleteCustomersFromDatabase()
        {
        }

        protected override void LoadCustomersFromDataBase()
        {
            if (CymemexHelper.IsValid)
            {
                if (CymemexEncoding.PcToInstrument != null)
                {
                    // The list is rebuilt from scratch on each load; if the helper is invalid or
                    // there is no file data, the previous list and collection stay as they were.
                    _customersOriginal = new List<CustomerModel>();
                    foreach (var cymemexCustomer in CymemexEncoding.PcToInstrument.Customer)
                    {
                        // A customer without an address gets an empty AddressType, so the mapping
                        // below can read its fields without checking Address for null.
                        var address = cymemexCustomer.Address ?? new AddressType();
                        var customer = new CustomerModel
                        {
                            CustomerNo = cymemexCustomer.CustomerId,
                            FirstName = address.Name,
                            CompanyName = address.Company,
                            PostalCode = address.Postcode,
                            Street = address.Street,
                            Email = address.Email,
                            TelephoneNumber = address.Telephone,
                            City = address.City,
                        };
                        // Subscribed so that a changed customer number reaches the base handler.
                        customer.CustomerNoChanged += OnCustomerOrSiteNoChanged;
                        _customersOriginal.Add(customer);
                    }

                    Customers = new ObservableCollection<CustomerModel>(_customersOriginal);
                    Header = string.Format("{0} ({1})", VelvaNix.Properties.Resources.AllCustomers, Customers?.Count ?? 0);
                }
            }
        }

        protected override void OnSelectedCustomerChanged()
        {
            base.OnSelectedCustomerChanged();
        }
    }
}
