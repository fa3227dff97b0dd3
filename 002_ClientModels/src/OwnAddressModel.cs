/*
 * The user's own company address, kept as a single row: loading takes the first stored
 * OwnAddressModel regardless of this instance's ID.
 */
using System.Linq;

namespace ClientModels
{
    public class OwnAddressModel : CompanyAddressModel
    {
        public OwnAddressModel() : base(null)
        {
        }
        /// <summary>
        /// Loads immediately. A new instance with a repository therefore already holds the stored
        /// address, or stays empty with ID 0 if none exists.
        /// </summary>
        public OwnAddressModel(IClientRepository repo) : base(repo)
        {
            LoadFromRepo();
        }

        public override bool DeleteFromRepo()
        {
            return Repo != null && Repo.DeleteObject(this) > 0;
        }

        public override bool LoadFromRepo()
        {
            if (Repo != null)
            {
                OwnAddressModel sm = Repo.GetAllObjects<OwnAddressModel>(true).FirstOrDefault();
                if (sm != null)
                {
                    CopyFrom(sm);
                    return true;
                }
            }

            return false;
        }

        public override bool SaveToRepo(bool silent = false)
        {
            return Repo.SaveObject(this, true, silent) > 0;
        }
    }
}
