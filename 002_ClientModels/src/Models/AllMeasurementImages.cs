/*
 * Collects the image blobs that refer to one container blob and wraps each one as a
 * MeasurementImage; the constructor takes the container's repository and loads at once.
 */
using ClientModels.Models.Measurement;
using DatabaseClasses;
using GalaSoft.MvvmLight;
using System.Collections.Generic;


namespace ClientModels.Models
{

    public class AllMeasurementImages : ObservableObject
    {
        private List<MeasurementImage> _measurementImages;

        public IBlobRepository Repo { get; set; }
        public List<MeasurementImage> MeasurementImages { get => _measurementImages; set => Set(ref _measurementImages, value); }


        public AllMeasurementImages(BlobContainer container)
        {
            Repo = container.Repo;
            LoadFromRepo(container);

        }

        /// <summary>
        /// Replaces the list, then adds every IMAGE-type blob whose reference ID is the container's
        /// blob ID; returns true even when none are found.
        /// </summary>
        public bool LoadFromRepo(BlobContainer container)
        {
            MeasurementImages = new List<MeasurementImage>();
            var blobList = Repo.GetBlobsWithTypIDAndRefID((int)SQLiteRepo.EnumBlobTypeIDs.IMAGE, container.BlobModel.ID, false);
            foreach (DBBlobModel b in blobList)
            {
                MeasurementImage imageContainer = new MeasurementImage(Repo, b);
                MeasurementImages.Add(imageContainer);
            }

            return true;
        }

    }
}
