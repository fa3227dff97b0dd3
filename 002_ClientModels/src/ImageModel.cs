/*
 * Database row for an image file: only ID and Filename are stored, and the other path properties
 * are derived from Filename. The file that gets displayed is looked up in the original's
 * directory, named after the row ID with the original extension, and is read into a WPF
 * BitmapImage on demand. The repository-taking constructors either fetch an existing row by ID or
 * insert a new one at once, so constructing with a filename already writes to the database.
 */
using DatabaseClasses;
using GalaSoft.MvvmLight;
using SQLite;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ClientModels
{
    public class ImageModel : ObservableObject, IDBObject
    {
        #region Properties
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }

        [Ignore]
        private IBaseRepository Repo { get; set; }

        private string _filename;
        public string Filename
        {
            get => _filename;
            set => Set(ref _filename, value);
        }

        [Ignore]
        public string Name => Path.GetFileNameWithoutExtension(Filename);

        [Ignore]
        public string Directory => Path.GetDirectoryName(Filename);

        [Ignore]
        public string Extension => Path.GetExtension(Filename);

        [Ignore]
        public string ShortFilename => Path.GetFileName(Filename);

        /// <summary>
        /// Example: Filename C:\img\photo.jpg with ID 12 gives C:\img\12.jpg. A null Filename makes
        /// Path.Combine throw, which is caught and turned into an empty string.
        /// </summary>
        [Ignore]
        public string ImageUrl
        {
            get
            {
                try
                {
                    return Path.Combine(Directory, ID.ToString() + Extension);
                }
                catch
                {
                    return "";
                }
            }
        }

        [Ignore]
        public ImageSource ImageSource
        {
            get
            {
                // Each read builds a new bitmap. OnLoad decodes the whole file during EndInit, so
                // the file is not held open afterwards. An empty URL, an invalid URL or a missing
                // file ends in the catch and yields null.
                try
                {
                    BitmapImage bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new System.Uri(ImageUrl);
                    bitmap.EndInit();
                    return bitmap;
                }
                catch
                {
                    return null;
                }
            }
        }

        public const string DisplayDateFormat = "dd.MM.yyyy HH:mm:ss";
        #endregion

        #region Constructor
        public ImageModel()
        {
        }

        /// <summary>
        /// Fetches the stored row for id. If none exists, the instance keeps ID 0 and IsSavedInDB
        /// stays false.
        /// </summary>
        public ImageModel(IBaseRepository repo, int id)
        {
            Repo = repo;
            LoadFromRepo(id);
        }

        /// <summary>
        /// Inserts the new row immediately, which gives it the ID that ImageUrl uses as the file
        /// name.
        /// </summary>
        public ImageModel(IBaseRepository repo, string filename)
        {
            Repo = repo;
            Filename = filename;
            SaveToRepo();
        }
        #endregion

        #region Methods
        protected void CopyFrom(ImageModel other)
        {
            ID = other.ID;
            Filename = other.Filename;
        }
        private bool SaveToRepo()
        {
            if (Repo == null)
            {
                return false;
            }
            return Repo.SaveObject(this, true) > 0;
        }
        private bool LoadFromRepo(int id)
        {
            if (Repo == null)
            {
                return false;
            }

            ImageModel m = Repo.GetObjectWithID<ImageModel>(id);
            if (m != null)
            {
                CopyFrom(m);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Removes the record through Repo; returns false when no repository was given.
        /// </summary>
        public bool DeleteFromRepo()
        {
            if (Repo == null)
            {
                return false;
            }

            return Repo.DeleteObject(this) > 0;
        }

        public bool IsSavedInDB => ID != 0;
        #endregion
    }
}
