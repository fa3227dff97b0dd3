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
        /// The company name is copied from an OwnAddressModel or from another CompanyAddressModel,
        /// so copying from a customer updates CompanyName as well.
        /// </summary>
        protected override void CopyFrom(AddressModel other)
        {
            base.CopyFrom(other);

            if (other is OwnAddressModel)
            {
                CompanyName = (other as OwnAddressModel).CompanyName;
            }
            else if (other is CompanyAddressModel)
            {
                CompanyName = (other as CompanyAddressModel).CompanyName;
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
