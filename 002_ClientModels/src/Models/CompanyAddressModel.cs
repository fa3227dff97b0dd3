using ClientModels.Interfaces;
using GalaSoft.MvvmLight;
using SQLite;


namespace ClientModels.Models
{
    /// <summary>
    /// This class represents an address including a company name. The company name is optional in the USt-Studie but necessary for OwnAddressModel.
    /// This class should not be directly derived from AddressModel to avoid attempts to save a model of type AddressModel into a repository (which is not possible).
    /// </summary>
    public abstract class CompanyAddressModel : AddressModel
    {
        private string _companyName;

        public CompanyAddressModel(IClientRepository repo) : base(repo)
        {
        }
        public string CompanyName { get => _companyName; set => Set(ref _companyName, value); }

        /// <summary>
        /// The company name is copied from any source that has one (a customer reloaded from the
        /// repository as well as the own address).
        /// </summary>
        protected override void CopyFrom(AddressModel other)
        {
            base.CopyFrom(other);
            if (other is CompanyAddressModel)
            {
                CompanyAddressModel addNew = other as CompanyAddressModel;
                CompanyName = addNew.CompanyName;
            }
        }

        /// <summary>
        /// A non-empty company name takes precedence over the person's name.
        /// </summary>
        public override string GetNameForAddress()
        {
            if (string.IsNullOrEmpty(CompanyName))
            {
                return base.GetNameForAddress();
            }
            else
            {
                return CompanyName;
            }
        }
    }
}
