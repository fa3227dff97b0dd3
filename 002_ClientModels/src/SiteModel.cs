/*
 * Site record that can be tied to a customer. The Customer setter keeps HasCustomer, CustomerID
 * and CustomerName consistent. When IsAddressEqualToCustomer is on, it copies the customer's
 * address fields over the site's own. Only CustomerID and the flags are stored columns, and after
 * a site is loaded, LoadCustomer turns the ID back into a CustomerModel. Some setters have side
 * effects: changing Selected saves the site immediately, and changing SiteNo raises SiteNoChanged.
 */
namespace ClientModels
{
    public class SiteModel : AddressModel
    {
        private bool _hasCustomer;
        private string _siteNo;
        private string _meterNo;
        private string _siteName;
        private bool _selected;
        private bool _isAddressEqualToCustomer;
        private string _customerName;
        private CustomerModel _customer;

        public bool HasCustomer
        {
            get => _hasCustomer;
            set => Set(ref _hasCustomer, value);
        }

        public string SiteNo
        {
            get => _siteNo;
            set
            {
                if (Set(ref _siteNo, value))
                {
                    SiteNoChanged?.Invoke();
                }
            }
        }

        public string MeterNo
        {
            get => _meterNo;
            set => Set(ref _meterNo, value);
        }

        public string SiteName
        {
            get => _siteName;
            set => Set(ref _siteName, value);
        }

        public bool Selected
        {
            get => _selected;
            set
            {
                // Any change to Selected, including one made by CopyFrom, is saved at once;
                // without a repository the save simply returns false.
                if (Set(ref _selected, value))
                {
                    SaveToRepo(false);
                }
            }
        }

        public int CustomerID { get; set; }

        public bool IsAddressEqualToCustomer
        {
            get => _isAddressEqualToCustomer;
            set
            {
                // Copies only when the flag turns on; switching it off keeps the values already
                // copied.
                if (Set(ref _isAddressEqualToCustomer, value) && _isAddressEqualToCustomer)
                {
                    CopyAddressFromCustomer();
                }
            }
        }

        /// <summary>
        /// Supplement, Status and Comment are not copied, and nothing happens while no customer is
        /// set.
        /// </summary>
        private void CopyAddressFromCustomer()
        {
            if (Customer == null)
            {
                return;
            }

            FirstName = Customer.FirstName;
            LastName = Customer.LastName;
            Street = Customer.Street;
            StreetNo = Customer.StreetNo;
            PostalCode = Customer.PostalCode;
            City = Customer.City;
            TelephoneNumber = Customer.TelephoneNumber;
            Email = Customer.Email;
        }
        public event System.Action SiteNoChanged;

        [SQLite.Ignore]
        public string CustomerName
        {
            get => _customerName;
            set => Set(ref _customerName, value);
        }
        [SQLite.Ignore]
        public CustomerModel Customer
        {
            get => _customer;
            set
            {
                // All the bookkeeping runs only when a different customer reference is assigned;
                // assigning the same object again changes nothing.
                if (Set(ref _customer, value))
                {
                    HasCustomer = _customer != null ? true : false;
                    if (_customer != null)
                    {
                        CustomerID = _customer.ID;
                        CustomerName = _customer.GetNameForAddress();

                        if (IsAddressEqualToCustomer)
                        {
                            CopyAddressFromCustomer();
                        }
                    }
                    else
                    {
                        Tools.Interfaces.ITranslate t = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<Tools.Interfaces.ITranslate>();
                        // CustomerID 0 marks the missing link, and CustomerName shows the
                        // translated NotAssigned text instead of a name.
                        CustomerID = 0;
                        CustomerName = t?.NotAssigned;
                    }
                }
            }
        }

        public SiteModel() : base(null)
        {
        }

        public SiteModel(IClientRepository repo) : base(repo)
        {
        }

        /// <summary>
        /// Copies everything including the ID, so the new instance stands for the same row; copying
        /// Selected can already save it through repo.
        /// </summary>
        public SiteModel(IClientRepository repo, SiteModel other) : base(repo)
        {
            CopyFrom(other);
        }

        public override bool SaveToRepo(bool silent = false)
        {
            // With no repository, Repo?.SaveObject is null, and null > 0 is false, so the method
            // returns false instead of throwing.
            return Repo?.SaveObject(this, true, silent) > 0;
        }

        public override bool DeleteFromRepo()
        {
            return Repo != null && Repo.DeleteObject(this) > 0;
        }

        protected override void CopyFrom(AddressModel other)
        {
            base.CopyFrom(other);

            if (other is SiteModel)
            {
                SiteNo = (other as SiteModel).SiteNo;
                MeterNo = (other as SiteModel).MeterNo;
                SiteName = (other as SiteModel).SiteName;
                CustomerID = (other as SiteModel).CustomerID;
                // Only CustomerID is copied, not Customer, so this triggers an address copy only
                // when a customer is already set on this instance.
                IsAddressEqualToCustomer = (other as SiteModel).IsAddressEqualToCustomer;
                Selected = (other as SiteModel).Selected;
            }
        }

        public override bool LoadFromRepo()
        {
            if (Repo != null)
            {
                SiteModel SiteModel = Repo.GetObjectWithID<SiteModel>(ID, false);
                if (SiteModel != null)
                {
                    CopyFrom(SiteModel);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// CustomerName is preset because, when the lookup returns null and Customer was already
        /// null, the setter sees no change and would not set it. A missing repository or a missing
        /// row leaves Customer null, and the method returns false.
        /// </summary>
        public bool LoadCustomer()
        {
            Tools.Interfaces.ITranslate t = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<Tools.Interfaces.ITranslate>();
            CustomerName = t.NotAssigned;
            Customer = Repo?.GetObjectWithID<CustomerModel>(CustomerID, false);

            return Customer != null;
        }
    }
}
