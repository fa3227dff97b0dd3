using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DatabaseClasses;
using SELROVIA.Modbus.Interfaces;

namespace SELROVIA.Modbus
{
    public abstract class ModbusValueCollection : ObservableCollection<IModbusValue>
    {
        #region Properties & Constructor

        protected ModbusValueCollection(IEnumerable<IModbusValue> values, DatabaseClasses.IBlobRepository repo) : base(values)
        {
            Repo = repo;
        }

        public DatabaseClasses.IBlobRepository Repo { get; set; }

        /// <summary>
        /// The response is split in collection order, each value taking GetBlobDataLength() bytes.
        /// With lengths 4, 2 and 4, a 10-byte response gives bytes 0-3, 4-5 and 6-9.
        /// </summary>
        public void OnSuccess(List<byte> response)
        {
            int bufPosition = 0;
            foreach (IModbusValue currentModbusValue in this)
            {
                int adressLength = currentModbusValue.GetBlobDataLength();

                if (bufPosition + adressLength > response.Count)
                {
                    // Stop at the first value whose bytes would run past the response, so a short
                    // response fills the leading values and leaves the rest unchanged.
                    break;
                }

                List<byte> dataForItem = response.GetRange(bufPosition, adressLength);

                currentModbusValue.OnBlobSuccess(dataForItem);

                bufPosition += adressLength;
            }
        }

        public byte[] GetBlobData()
        {
            List<byte> blobData = new List<byte>();

            this.ToList().ForEach(value => blobData.AddRange(value.GetBlobData()));

            return blobData.ToArray();
        }

        protected virtual void ReadFromBlobData()
        {
            if (BlobModel.Data != null)
            {
                OnSuccess(new List<byte>(BlobModel.Data));
            }
        }
        #endregion

        #region DB
        DBBlobModel _blobModel;

        public DBBlobModel BlobModel
        {
            // The model is created on first access, tagged with this collection's type ID.
            get { return _blobModel ?? (_blobModel = new DBBlobModel { TypeId = GetTypeID() }); }
            set
            {
                // Assigning a new non-null model immediately parses its Data into the values.
                // Assigning null only clears the model.
                if (_blobModel != value)
                {
                    _blobModel = value;

                    if (_blobModel != null)
                    {
                        ReadFromBlobData();
                    }
                }
            }
        }

        public virtual bool SaveToRepo(int refID = 0)
        {
            // ReferenceId and Data are set before saving, so the stored blob always holds the
            // current values.
            BlobModel.ReferenceId = refID;
            BlobModel.Data = GetBlobData();
            return Repo.SaveObject(BlobModel, false, true) > 0;
        }

        public virtual bool LoadFromRepo(int refID = 0)
        {
            // Only the first blob for this type and reference is used. When none exists, BlobModel
            // becomes null, and the next access to BlobModel creates a fresh one.
            BlobModel = Repo.GetBlobsWithTypIDAndRefID(GetTypeID(), refID, false)?.FirstOrDefault();

            if (BlobModel == null)
            {
                return false;
            }

            // A blob with a non-positive ID counts as not loaded.
            return BlobModel.ID > 0;
        }

        public virtual void ResetBlob() => BlobModel = null;


        public void Reset()
        {
            foreach (IModbusValue current in this)
            {
                current.Reset();
            }
        }

        protected abstract int GetTypeID();

        /// <summary>
        /// Accessing BlobModel creates a model when none exists, so this never sees a null model.
        /// </summary>
        public bool IsSavedInDB() => BlobModel.IsSavedInDB;
        #endregion
    }
}
