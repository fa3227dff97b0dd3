/*
 * Abstract base for person and address records that sqlite-net stores as rows and that bindings
 * observe. Every field setter goes through MvvmLight's Set, which raises PropertyChanged only when
 * the value actually changes. Subclasses implement SaveToRepo, DeleteFromRepo and LoadFromRepo
 * against the IClientRepository given to the constructor. The loaders shown here fetch a stored
 * copy by ID and pull it in through CopyFrom, which each subclass extends for its own fields. The
 * Get... helpers build display strings and fall back to "---" when nothing is filled in.
 */
using DatabaseClasses;
using GalaSoft.MvvmLight;
using SQLite;

namespace ClientModels
{
    public abstract class AddressModel : ObservableObject, IDBObject
    {
        /// <summary>
        /// sqlite-net assigns the key on insert; until then it stays 0, which IsSavedInDB reads as
        /// unsaved.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        private string _firstName;

        public string FirstName
        {
            get => _firstName;
            set => Set(ref _firstName, value);
        }

        private string _lastName;

        public string LastName
        {
            get => _lastName;
            set => Set(ref _lastName, value);
        }

        private string _supplement;

        public string Supplement
        {
            get => _supplement;
            set => Set(ref _supplement, value);
        }

        private string _street;

        public string Street
        {
            get => _street;
            set => Set(ref _street, value);
        }

        private string _streetNo;
        public string StreetNo
        {
            get => _streetNo;
            set => Set(ref _streetNo, value);
        }

        private string _postalCode;

        public string PostalCode
        {
            get => _postalCode;
            set => Set(ref _postalCode, value);
        }

        private string _city;

        public string City
        {
            get => _city;
            set => Set(ref _city, value);
        }

        private string _telephoneNumber;

        public string TelephoneNumber
        {
            get => _telephoneNumber;
            set => Set(ref _telephoneNumber, value);
        }

        private string _status;

        public string Status
        {
            get => _status;
            set => Set(ref _status, value);
        }

        private string _email;

        public string Email
        {
            get => _email;
            set => Set(ref _email, value);
        }

        private string _comment;

        public string Comment
        {
            get => _comment;
            set => Set(ref _comment, value);
        }

        /// <summary>
        /// [Ignore] keeps the repository out of the table, and the protected getter lets only
        /// subclasses use it.
        /// </summary>
        [Ignore]
        public IClientRepository Repo { protected get; set; }
        [Ignore]
        public bool IsSavedInDB => ID != 0;

        public abstract bool SaveToRepo(bool silent = false);

        public abstract bool DeleteFromRepo();

        public abstract bool LoadFromRepo();

        public AddressModel(IClientRepository repo)
        {
            Repo = repo;
        }

        /// <summary>
        /// Copies the ID as well, so this instance takes over the other's database identity.
        /// Subclasses call this first and then copy their own fields. Each assignment goes through
        /// a setter, so a change notification fires for every field that differs.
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

        /// <summary>
        /// Joins whichever name parts are non-empty. FirstName "A" with LastName "B" gives "A B",
        /// only "B" gives "B", and neither gives "---". Overridden where a company name takes
        /// precedence.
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
            else if (!string.IsNullOrEmpty(LastName))
            {
                return LastName;
            }

            return "---";
        }

        /// <summary>
        /// A Street without StreetNo is returned alone, but a StreetNo without a Street is dropped
        /// and yields "---".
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
        /// Same pattern as the name: PostalCode "12345" with City "X" gives "12345 X", either part
        /// alone is returned alone, and neither gives "---".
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
            else if (!string.IsNullOrEmpty(City))
            {
                return City;
            }

            return "---";
        }
    }
}
