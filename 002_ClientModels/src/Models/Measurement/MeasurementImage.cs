/*
 * Links a measurement to an ImageModel by storing only the image's 4-byte int ID in a blob.
 * Reading the blob back builds a new ImageModel from that ID and the same repository, and deletion
 * removes the image before the blob.
 */
using DatabaseClasses;
using System;
using System.Collections.Generic;

namespace ClientModels.Models.Measurement
{
    public class MeasurementImage : BlobContainer
    {
        public MeasurementImage() { }
        public MeasurementImage(IBlobRepository repo) => Repo = repo;
        public MeasurementImage(IBlobRepository repo, DBBlobModel blobModel)
        {
            Repo = repo;
            BlobModel = blobModel;
        }

        public ImageModel Image { get; set; }
        
        /// <summary>
        /// Image must be set before saving; only its ID is written, not the image data.
        /// </summary>
        public override byte[] GetBlobData() => BitConverter.GetBytes(Image.ID);

        public override void OnBlobSuccess(List<byte> response)
        {
        }

        protected override int GetTypeID() => (int)SQLiteRepo.EnumBlobTypeIDs.IMAGE;

        protected override void ReadFromBlobData()
        {
            // Data shorter than 4 bytes leaves Image unchanged.
            if (BlobModel?.Data?.Length >= sizeof(int))
            {
                var id = BitConverter.ToInt32(BlobModel.Data, 0);
                Image = new ImageModel(Repo, id);
            }
        }

        public override bool DeleteFromRepo(bool waitCursor = true, bool silent = false)
        {
            // Because of the short-circuit, the blob is deleted only if the image delete
            // succeeded. The base call always gets silent set to false.
            return Image.DeleteFromRepo() && base.DeleteFromRepo(waitCursor, false);
        }
    }
}
