/*
 * Customer record: a company address plus a customer number whose changes are announced through
 * the CustomerNoChanged event.
 */
using System;

namespace ClientModels
{

    public class CustomerModel : CompanyAddressModel
    {
        private string _customerNo;
        public string CustomerNo
        {
            get => _customerNo;
            set
            {
                // The event fires only when Set reports a real change, so assigning the same
                // number twice stays silent.
                if (Set(ref _customerNo, value))
                {
                    CustomerNoChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Leaves Repo null. Such an instance cannot load, and DeleteFromRepo returns false, until
        /// Repo is assigned.
        /// </summary>
        public CustomerModel() : base(null)
        {
        }
        public CustomerModel(IClientRepository repo) : base(repo)
        {
        }
        public event Action CustomerNoChanged;

        public override bool SaveToRepo(bool silent = false)
        {
            return Repo.SaveObject(this, true, silent) > 0;
        }

        public override bool DeleteFromRepo()
        {
            return Repo != null && Repo.DeleteObject(this) > 0;
        }

        protected override void CopyFrom(AddressModel other)
        {
            // The base chain copies the ID, the address fields and the company name. The customer
            // number is copied only from another CustomerModel.
            base.CopyFrom(other);

            if (other is CustomerModel other2)
            {
                CustomerNo = other2.CustomerNo;
            }
        }

        /// <summary>
        /// Re-reads the row with this instance's ID and copies it in, which also raises
        /// CustomerNoChanged if the number differs. Returns false when there is no repository or no
        /// such row.
        /// </summary>
        public override bool LoadFromRepo()
        {
            if (Repo != null)
            {
                CustomerModel CustomerModel = Repo.GetObjectWithID<CustomerModel>(ID, false);
                if (CustomerModel != null)
                {
                    CopyFrom(CustomerModel);
                    return true;
                }
            }

            return false;
        }
    }
}
