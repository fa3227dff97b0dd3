/*
 * Employee record that derives straight from AddressModel, so it has no company name. It adds an
 * employee number and saves, deletes or reloads itself by ID; with a null Repo, Delete and Load
 * return false.
 */
using ClientModels.Interfaces;
using SQLite;


namespace ClientModels.Models
{
    public class EmployeeModel : AddressModel
    {
        private string _employeeNo;

        public EmployeeModel() : base(null)
        {
        }
        public EmployeeModel(IClientRepository repo) : base(repo)
        {
        }

        public string EmployeeNo { get => _employeeNo; set => Set(ref _employeeNo, value); }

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
            //An employee also has an EmployeeNo. If the other AddressModel is an EmployeeModel, the EmployeeNo could be copied, too
            if (other is EmployeeModel)
            {
                EmployeeModel employee = other as EmployeeModel;
                EmployeeNo = employee.EmployeeNo;
            }
        }

        /// <summary>
        /// Copies the row with this ID, including EmployeeNo, onto this instance; returns false
        /// when there is no repository or no row matches.
        /// </summary>
        public override bool LoadFromRepo()
        {
            if (Repo != null)
            {
                EmployeeModel employee = Repo.GetObjectWithID<EmployeeModel>(this.ID);
                if (employee != null)
                {
                    CopyFrom(employee);
                    return true;
                }
            }
            return false;
        }
    }
}
