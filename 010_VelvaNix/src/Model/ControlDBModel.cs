/*
 * Holds a per-key control record with a limit value that saves itself through a repository
 * whenever IDKey or CoLimit actually changes. GetControlDBModelForKey loads the record for a key,
 * or builds one with limit 5, then attaches the repository; instances from the public constructor
 * have none and never save.
 */
using DatabaseClasses;
using SQLite;

namespace VelvaNix.Model
{
    public class ControlDBModel : GalaSoft.MvvmLight.ObservableObject, IDBObject
    {
        public static ControlDBModel GetControlDBModelForKey(Database.IDataRepository repo, int idKey)
        {
            var controlModel = repo.GetControlModelForKey(idKey);
            if (controlModel == null)
            {
                // The repository is still unset here, so these assignments are not saved; the new
                // record reaches the database only on a later change.
                controlModel = new ControlDBModel() 
                { 
                    IDKey = idKey,
                    CoLimit = 5 
                };
            };
            controlModel.Repo = repo;
            return controlModel;
        }

        public ControlDBModel():this(null)
        {

        }

        private ControlDBModel(IBaseRepository repo)
        {
            Repo = repo;
        }

        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        private int _idKey;
        public int IDKey
        {
            get => _idKey;
            set
            {
                // Set returns true only for a differing value, so reassigning the same value
                // neither notifies nor saves.
                if (Set(ref _idKey, value))
                {
                    SaveToRepo();
                }
            }
        }


        private int _coLimit;
        public int CoLimit
        {
            get => _coLimit;
            set
            {
                if (Set(ref _coLimit, value))
                {
                    SaveToRepo();
                }
            }
        }

        [Ignore]
        public bool IsSavedInDB => ID != 0;

        [Ignore]
        private IBaseRepository Repo { get; set; }

        private bool SaveToRepo()
        {
            // Without a repository the change stays in memory and this reports false.
            if(Repo!= null)
            {
                return Repo.SaveObject(this) > 0;
            }
            return false;
        }
    }
}
