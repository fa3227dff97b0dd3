/*
 * Site record built on the address model. It adds a site number, meter number, site name and a
 * customer link. Only CustomerID is stored; the Customer object and its display name are ignored
 * by SQLite and come from LoadCustomer. Changing Selected saves the site at once and raises
 * SiteSelectedChanged, and changing SiteNo raises SiteNoChanged. When IsAddressEqualToCustomer is
 * on, the name and contact fields follow the loaded customer.
 */
using System;
using ClientModels.Interfaces;
using SQLite;
using DatabaseClasses;
using Tools.Interfaces;
using GalaSoft.MvvmLight.Ioc;

namespace ClientModels.Models
{
    public class SiteModel : AddressModel
    {
        public SiteModel() : base(null) { }
        public SiteModel(IClientRepository repo) : base(repo) { }
        /// <summary>
        /// Copying goes through the property setters, so a copied Selected value of true saves the
        /// new site through its repository.
        /// </summary>
        public SiteModel(IClientRepository repo, SiteModel other) : base(repo) { CopyFrom(other); }

        private bool _hasCustomer;
        public bool HasCustomer
        {
            get => _hasCustomer;
            set => Set(ref _hasCustomer, value);
        }

        private string _siteNo;
        public string SiteNo
        {
            get => _siteNo;
            set { if (Set(ref _siteNo, value)) { SiteNoChanged?.Invoke(); } }
        }

        private string _meterNo;
        public string MeterNo
        {
            get => _meterNo;
            set => Set(ref _meterNo, value);
        }

        private string _siteName;
        public string SiteName
        {
            get => _siteName;
            set => Set(ref _siteName, value);
        }

        private bool _selected;
        public bool Selected
        {
            get => _selected;
            // Saves before notifying, so handlers see the stored state.
            set { if (Set(ref _selected, value)) { SaveToRepo(false); SiteSelectedChanged?.Invoke(this); } }
        }

        public int CustomerID { get; set; }

        private bool _isAddressEqualToCustomer;
        public bool IsAddressEqualToCustomer
        {
            get => _isAddressEqualToCustomer;
            // Only switching the flag on copies the address; switching it off keeps the copied
            // values.
            set { if (Set(ref _isAddressEqualToCustomer, value) && _isAddressEqualToCustomer) CopyAddressFromCustomer(); }
        }

        private void CopyAddressFromCustomer()
        {
            // With no customer loaded, nothing is copied even if the flag is on.
            if (Customer != null)
            {
                FirstName = Customer.FirstName;
                LastName = Customer.LastName;
                Street = Customer.Street;
                StreetNo = Customer.StreetNo;
                PostalCode = Customer.PostalCode;
                City = Customer.City;
                TelephoneNumber = Customer.TelephoneNumber;
                Email = Customer.Email;
            }
        }

        private string _customerName;
        [Ignore]
        public string CustomerName
        {
            get => _customerName;
            set => Set(ref _customerName, value);
        }

        private CustomerModel _customer;
        [Ignore]
        public CustomerModel Customer
        {
            get => _customer;
            set
            {
                // A new customer sets CustomerID and CustomerName, and copies the address if the
                // flag is on. Clearing it sets CustomerID to 0 and the name to the translator's
                // NotAssigned text.
                if (Set(ref _customer, value))
                {
                    HasCustomer = _customer != null;
                    if (_customer != null)
                    {
                        CustomerID = _customer.ID;
                        CustomerName = _customer.GetNameForAddress();
                        if (IsAddressEqualToCustomer)
                            CopyAddressFromCustomer();
                    }
                    else
                    {
                        var ts = SimpleIoc.Default.GetInstance<ITranslate>();
                        CustomerID = 0;
                        CustomerName = ts?.NotAssigned;
                    }
                }
            }
        }

        /// <summary>
        /// Without a repository the lifted comparison null &gt; 0 is false, so the method returns
        /// false.
        /// </summary>
        public override bool SaveToRepo(bool silent = false) => Repo?.SaveObject(this, true, silent) > 0;

        public override bool DeleteFromRepo() => Repo != null && Repo.DeleteObject(this) > 0;

        protected override void CopyFrom(AddressModel other)
        {
            base.CopyFrom(other);

            // Customer, HasCustomer and CustomerName are not copied; they are filled from
            // CustomerID by LoadCustomer.
            if (other is SiteModel site)
            {
                SiteNo = site.SiteNo;
                MeterNo = site.MeterNo;
                SiteName = site.SiteName;
                CustomerID = site.CustomerID;
                IsAddressEqualToCustomer = site.IsAddressEqualToCustomer;
                Selected = site.Selected;
            }
        }

        /// <summary>
        /// Reloads the stored row with this ID and overwrites the current fields with it.
        /// </summary>
        public override bool LoadFromRepo()
        {
            if (Repo != null)
            {
                var site = Repo.GetObjectWithID<SiteModel>(ID);
                if (site != null)
                {
                    CopyFrom(site);
                    return true;
                }
            }
            return false;
        }

        public bool LoadCustomer()
        {
            var ts = SimpleIoc.Default.GetInstance<ITranslate>();
            // Set first because a failed lookup while Customer is already null does not run the
            // setter, which would leave the old name.
            CustomerName = ts.NotAssigned;
            Customer = Repo?.GetObjectWithID<CustomerModel>(CustomerID);
            return Customer != null;
        }

        public event Action SiteNoChanged;
        public event Action<SiteModel> SiteSelectedChanged;
    }
}
