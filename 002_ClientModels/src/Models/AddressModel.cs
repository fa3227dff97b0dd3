/*
 * Abstract base for address records kept through an IClientRepository. It holds the shared name,
 * street and contact fields as change-notifying properties, plus an auto-increment ID that SQLite
 * maps as the primary key. Subclasses supply saving, deleting and loading, and use CopyFrom to
 * pull a reloaded row's values into the current instance.
 */
using ClientModels.Interfaces;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using SQLite;


namespace ClientModels.Models
{
    public abstract class AddressModel : ObservableObject, IDBObject
    {
        private string _firstName;
        private string _lastName;
        private string _supplement;
        private string _street;
        private string _streetNo;
        private string _postalCode;
        private string _city;
        private string _telephoneNumber;
        private string _status;
        private string _email;
        private string _comment;

        public abstract bool SaveToRepo(bool silent = false);
        public abstract bool DeleteFromRepo();
        public abstract bool LoadFromRepo();

        public AddressModel(IClientRepository repo)
        {
            Repo = repo;
        }

        /// <summary>
        /// ID is copied too, so the instance takes the identity of the source row. Each value goes
        /// through its setter, so PropertyChanged fires for every field that differs. Subclasses
        /// extend this and call the base first.
        /// </summary>
        protected virtual void CopyFrom(AddressModel other)
        {
            ID = other.ID;
            FirstName = other.FirstName;
            LastName = other.LastName;
            Supplement = other.Supplement;
            Street = other.Street;
            StreetNo = other.StreetNo;
            PostalCode = other.PostalCode;
            City = other.City;
            TelephoneNumber = other.TelephoneNumber;
            Status = other.Status;
            Email = other.Email;
            Comment = other.Comment;
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string FirstName { get => _firstName; set => Set(ref _firstName, value); }
        public string LastName { get => _lastName; set => Set(ref _lastName, value); }
        public string Supplement { get => _supplement; set => Set(ref _supplement, value); }
        public string Street { get => _street; set => Set(ref _street, value); }
        public string StreetNo { get => _streetNo; set => Set(ref _streetNo, value); }
        public string PostalCode { get => _postalCode; set => Set(ref _postalCode, value); }
        public string City { get => _city; set => Set(ref _city, value); }
        public string TelephoneNumber { get => _telephoneNumber; set => Set(ref _telephoneNumber, value); }
        public string Status { get => _status; set => Set(ref _status, value); }
        public string Email { get => _email; set => Set(ref _email, value); }
        public string Comment { get => _comment; set => Set(ref _comment, value); }

        /// <summary>
        /// Marked Ignore so the repository is not stored as a column; only subclasses can read it.
        /// </summary>
        [Ignore]
        public IClientRepository Repo { protected get; set; }

        /// <summary>
        /// Auto-increment keys start at 1, so ID 0 means the record has not been inserted yet.
        /// </summary>
        [Ignore]
        public bool IsSavedInDB => ID != 0;

        /// <summary>
        /// Null and empty count as missing: both names give "First Last", one name alone is
        /// returned as is, and neither gives "---".
        /// </summary>
        public virtual string GetNameForAddress()
        {
            if (!string.IsNullOrEmpty(FirstName))
            {
                if (!string.IsNullOrEmpty(LastName))
                {
                    return FirstName + " " + LastName;
                }
                return FirstName;
            }
            if (!string.IsNullOrEmpty(LastName))
            {
                return LastName;
            }
            return "---";
        }

        /// <summary>
        /// A number without a street is dropped: Street empty with StreetNo "5" gives "---", while
        /// Street "Main St" with no number gives "Main St".
        /// </summary>
        public string GetStreetAndNumber()
        {
            if (!string.IsNullOrEmpty(Street))
            {
                if (!string.IsNullOrEmpty(StreetNo))
                {
                    return Street + " " + StreetNo;
                }
                return Street;
            }
            return "---";
        }

        /// <summary>
        /// For example, PostalCode "12345" with City empty gives "12345", and both empty give
        /// "---".
        /// </summary>
        public string GetPostalCodeAndCity()
        {
            if (!string.IsNullOrEmpty(PostalCode))
            {
                if (!string.IsNullOrEmpty(City))
                {
                    return PostalCode + " " + City;
                }
                return PostalCode;
            }
            if (!string.IsNullOrEmpty(City))
            {
                return City;
            }
            return "---";
        }
    }
}
