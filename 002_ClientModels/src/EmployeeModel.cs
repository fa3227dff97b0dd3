/*
 * Employee record: a plain address with no company name, plus an employee number, with repository
 * save, delete and reload built on AddressModel.
 */
namespace ClientModels
{
    public class EmployeeModel : AddressModel
    {
        private string _employeeNo;

        public string EmployeeNo
        {
            get => _employeeNo;
            set => Set(ref _employeeNo, value);
        }

        public EmployeeModel() : base(null)
        {
        }
        public EmployeeModel(IClientRepository repo) : base(repo)
        {
        }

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
            // The base copy brings the ID and the address fields; the employee number is copied
            // only when the source is also an EmployeeModel.
            base.CopyFrom(other);

            if (other is EmployeeModel)
            {
                EmployeeNo = (other as EmployeeModel).EmployeeNo;
            }
        }

        /// <summary>
        /// Overwrites this instance with the stored row of the same ID. A missing repository or a
        /// missing row yields false and leaves the fields untouched.
        /// </summary>
        public override bool LoadFromRepo()
        {
            if (Repo != null)
            {
                EmployeeModel EmployeeModel = Repo.GetObjectWithID<EmployeeModel>(ID, false);
                if (EmployeeModel != null)
                {
                    CopyFrom(EmployeeModel);
                    return true;
                }
            }

            return false;
        }
    }
}
