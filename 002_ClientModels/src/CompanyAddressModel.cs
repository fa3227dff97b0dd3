using System;

namespace ClientModels
{
    public abstract class CompanyAddressModel : AddressModel
    {
        private string _companyName;
        public string CompanyName
        {
            get => _companyName;
            set => Set(ref _companyName, value);
        }

        public CompanyAddressModel(IClientRepository repo) : base(repo)
        {
        }

        /// <summary>
        /// The company name is copied only from an OwnAddressModel, so copying from a customer
        /// leaves CompanyName unchanged.
        /// </summary>
        protected override void CopyFrom(AddressModel other)
        {
            base.CopyFrom(other);

            if (other is OwnAddressModel)
            {
                CompanyName = (other as OwnAddressModel).CompanyName;
            }
        }

        /// <summary>
        /// The company name takes priority over the person's name.
        /// </summary>
        public override string GetNameForAddress()
        {
            if (!String.IsNullOrEmpty(CompanyName))
            {
                return CompanyName;
            }
            
            return base.GetNameForAddress();
        }
    }
}
