using DatabaseClasses;
using GalaSoft.MvvmLight;
using SQLite;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static System.String;


namespace ClientModels.Models
{
    /// <summary>
    /// Database row for a stored image; the file on disk is named after the row ID, not after the
    /// original file name.
    /// </summary>
    public class ImageModel : ObservableObject, IDBObject
    {
        public const string DisplayDateFormat = "dd.MM.yyyy HH:mm:ss";
        private string _filename;

        public ImageModel() { }
        public ImageModel(IBaseRepository repo, int id)
        {
            Repo = repo;
            LoadFromRepo(id);
        }
        /// <summary>
        /// Saves right away so that ID is assigned, because ImageUrl builds on it.
        /// </summary>
        public ImageModel(IBaseRepository repo, string filename)
        {
            Repo = repo;
            Filename = filename;
            SaveToRepo();
        }
        #region Properties

        /// <summary>
        /// Private, so only the constructors that take a repository can load, save or delete.
        /// </summary>
        [Ignore]
        private IBaseRepository Repo { get; set; }


        /// <summary>
        /// Used as PrimaryKey in DB  and  when generating destinationpath for image
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        /// <summary>
        /// Filename with path
        /// </summary>
        public string Filename { get => _filename; set => Set(ref _filename, value); }

        [Ignore]
        public string Name => Path.GetFileNameWithoutExtension(Filename);
        [Ignore]
        public string Directory => Path.GetDirectoryName(Filename);
        [Ignore]
        public string Extension => Path.GetExtension(Filename);
        [Ignore]
        public string ShortFilename => Path.GetFileName(Filename);


        /// <returns>The fully qualified path to the image file on the local file system or an empty string, 
        /// if the qualified path could not be assembled from the instance properties</returns>
        [Ignore]
        public string ImageUrl
        {
            // For example, Filename "C:\img\photo.jpg" with ID 12 gives "C:\img\12.jpg". A null
            // Filename makes the combine fail, and an empty string is returned.
            get
            {
                try
                {
                    return Path.Combine(Directory, string.Format("{0}{1}", ID, Extension));
                }
                catch
                {
                    return Empty;
                }
            }
        }
        /// <returns>The image file on the local file system as an URI or null if the image file could not be transformed into an URI</returns>
        [Ignore]
        public ImageSource ImageSource
        {
            // OnLoad reads the whole file inside EndInit, so the file is not kept open afterwards;
            // any failure yields null.
            get
            {
                try
                {
                    BitmapImage btmpImage = new BitmapImage();
                    btmpImage.BeginInit();
                    btmpImage.CacheOption = BitmapCacheOption.OnLoad;
                    btmpImage.UriSource = new System.Uri(ImageUrl);
                    btmpImage.EndInit();
                    return btmpImage;
                }
                catch
                {
                    return null;
                }
            }
        }

        #endregion Properties

        #region Methods
        /// <summary>
        /// The guard skips a null source.
        /// </summary>
        protected void CopyFrom(ImageModel other)
        {
            if (other != null)
            {
                ID = other.ID;
                Filename = other.Filename;
            }
        }
        /// <summary>
        /// Returns false with no repository; the two-argument constructor calls this.
        /// </summary>
        private bool SaveToRepo()
        {
            if (Repo == null)
            {
                return false;
            }
            return (Repo.SaveObject(this, true, false) > 0);
        }
        private bool LoadFromRepo(int id)
        {
            if (Repo != null)
            {
                ImageModel img = Repo.GetObjectWithID<ImageModel>(id);
                if (img != null)
                {
                    CopyFrom(img);
                    return true;
                }
            }
            return false;
        }
        public bool DeleteFromRepo()
        {
            return Repo?.DeleteObject(this) > 0;
        }
        #endregion Methods

        #region Interface Implementation
        public bool IsSavedInDB => this.ID != 0;
        #endregion Interface Implementation
    }
}
