/*
 * Customer record that adds a customer number to the company address fields and saves, deletes or
 * reloads itself by ID through the client repository.
 */
using ClientModels.Interfaces;
using SQLite;
using System;

namespace ClientModels.Models
{
    public class CustomerModel : CompanyAddressModel
    {
        private string _customerNo;

        /// <summary>
        /// Raised only when CustomerNo really changes, because Set returns false for an equal
        /// value.
        /// </summary>
        public event Action CustomerNoChanged;

        /// <summary>
        /// Leaves Repo null, so LoadFromRepo and DeleteFromRepo both return false; for Delete, null
        /// &gt; 0 is false.
        /// </summary>
        public CustomerModel() : base(null)
        {
        }
        public CustomerModel(IClientRepository repo) : base(repo)
        {
        }
        public string CustomerNo { get => _customerNo;  set { if (Set(ref _customerNo, value)) CustomerNoChanged?.Invoke(); } }


        public override bool SaveToRepo(bool silent = false)
        {
            return (Repo.SaveObject(this, true, silent) > 0);
        }

        public override bool DeleteFromRepo()
        {
            return Repo?.DeleteObject(this) > 0;
        }

        protected override void CopyFrom(AddressModel other)
        {
            base.CopyFrom(other);
            //A customer also has a CustomerNo. If the other AddressModel is a CustomerModel, the CustomerNo could be copied, too
            if (other is CustomerModel)
            {
                CustomerModel customer = other as CustomerModel;
                CustomerNo = customer.CustomerNo;
            }
        }

        /// <summary>
        /// Copies the stored row with this ID over this instance: address fields, company name and
        /// customer number. Returns false when there is no repository or no such row.
        /// </summary>
        public override bool LoadFromRepo()
        {
            if (Repo != null)
            {
                CustomerModel customer = Repo.GetObjectWithID<CustomerModel>(this.ID);
                if (customer != null)
                {
                    CopyFrom(customer);
                    return true;
                }
            }
            return false;
        }
    }
}
