/*
 * Manages measurement pictures that are kept as files in an Images folder beside the database,
 * each with a record in the container's blob repository. GetImageFromDialog saves the record
 * before it copies the picked file into that folder. DeleteImages removes each record first and
 * then its file.
 */
using ClientModels.Interfaces;
using ClientModels.Models;
using ClientModels.Models.Measurement;
using DatabaseClasses;
using Microsoft.Win32;
using VelvaNix.Database;
using VelvaNix.Properties;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace VelvaNix.Helper
{
    public static class ImageHelper
    {

        /// <summary>
        /// This is a folder name relative to the database path, not a full path.
        /// </summary>
        public static  string ImageDirectory = "Images";


        public static void DeleteImages(AllMeasurementImages Images)
        {
            // The physical file is deleted only when the repository deletion reports success. File
            // errors are swallowed, so the remaining images are still processed.
            foreach (MeasurementImage item in Images.MeasurementImages)
            {
                // Delete from DB
                string filename = item.Image.ImageUrl;
                if (item.DeleteFromRepo(true, false))
                {
                    try
                    {
                        // Delete also physical file;
                        File.Delete(filename);
                    }
                    catch (Exception)
                    {

                    }
                }
            }
        }


        public static async Task<ImageModel> GetImageFromDialog(IMeasurementDateContainer container)
        {
            var fd = new OpenFileDialog()
            {
                Filter = Resources.ImageFilter,
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                RestoreDirectory = true
            };

            // When the dialog is cancelled the method falls through and returns null.
            if (fd.ShowDialog() == true)
            {
                var path = Path.Combine(SQLDBGeneric.GetDatabasePath(), ImageDirectory);
                if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                // Only the file name is kept; a picked file named like an earlier copy
                // gets a unique name so that copy is kept.
                var filename = Path.Combine(path, Path.GetFileName(fd.FileName));
                if (File.Exists(filename))
                    filename = Path.Combine(path, Path.GetFileNameWithoutExtension(fd.FileName) + "_" + Guid.NewGuid().ToString("N") + Path.GetExtension(fd.FileName));

                var image = new MeasurementImage(container.BlobRepo)
                {
                    Image = new ImageModel(container.BlobRepo, filename)
                };

                // If the record cannot be saved, no file is copied and null is returned.
                if (image.SaveToRepo(false, container.MeasurementDate.BlobModel.ID))
                {
                    // FileMode.Create overwrites any existing file at the stored URL.
                    using (var destination = new FileStream(image.Image.ImageUrl, FileMode.Create))
                    {
                        // FileShare.Read lets other readers keep the source picture open during
                        // the copy.
                        using (var file = new FileStream(fd.FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            await file.CopyToAsync(destination);
                            return image.Image;
                        }
                    }
                }
            }
            return null;
        }
    }
}
