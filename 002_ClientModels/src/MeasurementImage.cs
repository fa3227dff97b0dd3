/*
 * Blob container that stores only the 4-byte ID of an ImageModel row and resolves it back to that
 * image when the blob is read.
 */
using DatabaseClasses;
using System;
using System.Collections.Generic;

namespace ClientModels
{
    public class MeasurementImage : BlobContainer
    {
        public ImageModel Image { get; set; }

        public MeasurementImage()
        {
        }

        public MeasurementImage(IBlobRepository repo)
        {
            Repo = repo;
        }

        public MeasurementImage(IBlobRepository repo, DBBlobModel blobModel)
        {
            Repo = repo;
            BlobModel = blobModel;
        }

        public override byte[] GetBlobData()
        {
            // BitConverter.GetBytes on an int yields exactly the 4 bytes that ReadFromBlobData
            // expects.
            return BitConverter.GetBytes(Image.ID);
        }

        public override void OnBlobSuccess(List<byte> response)
        {
        }

        protected override int GetTypeID()
        {
            return (int)MeasurementBlobTypes.Images;
        }

        protected override void ReadFromBlobData()
        {
            // Data shorter than 4 bytes leaves Image as it was; otherwise the ImageModel
            // constructor fetches the row with that ID.
            if (BlobModel?.Data?.Length >= sizeof(int))
            {
                int id = BitConverter.ToInt32(BlobModel.Data, 0);
                Image = new ImageModel(Repo, id);
            }
        }

        /// <summary>
        /// Deletes the image row first. If that fails, false is returned and the blob itself is not
        /// deleted.
        /// </summary>
        public override bool DeleteFromRepo(bool waitCursor = true, bool silent = false)
        {
            if (!Image.DeleteFromRepo())
            {
                return false;
            }

            return base.DeleteFromRepo(waitCursor);
        }
    }
}
