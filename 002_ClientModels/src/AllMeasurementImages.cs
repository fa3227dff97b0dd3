/*
 * Gathers every image blob attached to one measurement container and wraps each one as a
 * MeasurementImage that shares the container's blob repository.
 */
using DatabaseClasses;
using GalaSoft.MvvmLight;
using System.Collections.Generic;

namespace ClientModels
{
    public class AllMeasurementImages : ObservableObject
    {
        #region Properties

        private List<MeasurementImage> _measurementImages;
        public List<MeasurementImage> MeasurementImages
        {
            get => _measurementImages;
            set => Set(ref _measurementImages, value);
        }

        public IBlobRepository Repo { get; set; }
        #endregion

        #region Constructor

        public AllMeasurementImages(BlobContainer container)
        {
            // Repo has to be taken from the container before loading, because LoadFromRepo queries
            // through it.
            Repo = container.Repo;
            LoadFromRepo(container);
        }

        #endregion

        #region Methods

        public bool LoadFromRepo(BlobContainer container)
        {
            // Bindings are notified once, when this empty list is assigned. The Add calls below
            // raise nothing, because List<T> does not report changes. The method returns true in
            // every case.
            MeasurementImages = new List<MeasurementImage>();

            foreach (var blobModel in Repo.GetBlobsWithTypIDAndRefID((int)MeasurementBlobTypes.Images, container.BlobModel.ID, false))
            {
                var m = new MeasurementImage(Repo, blobModel);
                MeasurementImages.Add(m);
            }

            return true;
        }

        #endregion
    }
}
