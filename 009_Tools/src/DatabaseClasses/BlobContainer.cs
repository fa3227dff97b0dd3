using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DatabaseClasses
{
    /// <summary>
    /// Base of every stored measurement part. A part writes its bytes (GetBlobData) into one
    /// DBBlobModel row of its type ID (GetTypeID), referenced to the ID of its parent blob, and is
    /// read back from that row (ReadFromBlobData, by default through OnBlobSuccess).
    /// </summary>
    public abstract class BlobContainer : ObservableObject
    {
        /// <summary>
        /// Type IDs of the measurement date blobs, which tell the kind of measurement.
        /// </summary>
        public enum ETypID
        {
            DADEX = 1,
            DADEXFX6xx = 1,
            CymemexDadexFX6xx = 100,
            MODBUS = 200,
            ModbusFX6xx = 200,
            ModbusGsmFX6xx = 209
        }

        protected BlobContainer() { }

        private DBBlobModel _blobModel;

        /// <summary>
        /// Assigning another blob that holds data reads it (ReadFromBlobData): callers build a part
        /// from a stored row with { BlobModel = blob } and read its values at once.
        /// </summary>
        public DBBlobModel BlobModel
        {
            get => _blobModel;
            set
            {
                if (_blobModel == value) return;
                _blobModel = value;
                if (value?.Data != null) ReadFromBlobData();
            }
        }

        public IBlobRepository Repo { get; set; }

        /// <summary>
        /// Called by a container when it has rebuilt itself from a new blob.
        /// </summary>
        public Action<BlobContainer> BlobChanged { get; set; }

        public virtual byte[] GetBlobData() => new byte[0];

        protected virtual int GetTypeID() => 0;

        public virtual void OnBlobSuccess(List<byte> response) { }

        protected virtual void ReadFromBlobData()
        {
            if (BlobModel?.Data != null)
                OnBlobSuccess(new List<byte>(BlobModel.Data));
        }

        public virtual void ResetBlob()
        {
            BlobModel = null;
        }

        /// <summary>
        /// The blob row with the current data; a new row of this type under refID when there is
        /// none yet.
        /// </summary>
        public virtual DBBlobModel GetBlobModel(int refID = 0)
        {
            if (BlobModel == null)
                BlobModel = new DBBlobModel { TypeId = GetTypeID(), ReferenceId = refID };
            BlobModel.Data = GetBlobData();
            return BlobModel;
        }

        public virtual bool SaveToRepo(bool silent = false, int refID = 0)
        {
            return Repo.SaveObject(GetBlobModel(refID), true, silent) > 0;
        }

        /// <summary>
        /// Reads the first blob of this type under refID; false when there is none.
        /// </summary>
        public virtual bool LoadFromRepo(int refID = 0, bool silent = false)
        {
            var blob = Repo.GetBlobsWithTypIDAndRefID(GetTypeID(), refID, silent).FirstOrDefault();
            if (blob == null)
                return false;
            BlobModel = blob;
            return true;
        }

        /// <summary>
        /// Deletes the blob row and the blobs that reference it.
        /// </summary>
        public virtual bool DeleteFromRepo(bool waitCursor = true, bool silent = false)
        {
            if (BlobModel == null)
                return false;
            var result = Repo.DeleteBlob(BlobModel, silent, waitCursor) > 0;
            ResetBlob();
            return result;
        }

        public BlobContainer Clone()
        {
            var clone = (BlobContainer)MemberwiseClone();
            HandleCloned(clone);
            return clone;
        }

        protected virtual void HandleCloned(BlobContainer clone) { }
    }
}
