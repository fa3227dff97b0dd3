/*
 * Own company address record. Constructing it with a repository copies the first stored
 * OwnAddressModel into the new instance, and it saves or deletes itself through the client
 * repository.
 */
using ClientModels.Interfaces;
using SQLite;
using System.Linq;


namespace ClientModels.Models
{
    public class OwnAddressModel : CompanyAddressModel
    {
        public OwnAddressModel() : base(null)
        {
        }
        public OwnAddressModel(IClientRepository repo) : base(repo)
        {
            LoadFromRepo();
        }



        public override bool DeleteFromRepo()
        {
            return Repo?.DeleteObject(this) > 0;
        }

        /// <summary>
        /// Takes the first stored row rather than looking up by ID, because a newly built instance
        /// still has ID 0. Returns false when nothing is stored.
        /// </summary>
        public override bool LoadFromRepo()
        {
            if (Repo != null)
            {
                OwnAddressModel latestOwnAddressModel = Repo.GetAllObjects<OwnAddressModel>(true).FirstOrDefault();
                if (latestOwnAddressModel != null)//owner data have been stored in repo
                {
                    CopyFrom((AddressModel) latestOwnAddressModel);
                    return true;
                }
            }
            return false;
        }

        public override bool SaveToRepo(bool silent = false)
        {
            return (Repo.SaveObject(this, true, silent) > 0);
        }

    }
}
