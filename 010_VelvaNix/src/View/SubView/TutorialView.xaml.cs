/*
 * Runs a self-advancing tutorial slideshow drawn on a rotating cube whose four faces are image
 * brushes. The constructor fills a list of captioned images and preloads three faces. Four
 * storyboard Completed handlers then form a loop, 90 to 180 to 270 to 360 and back to 90. Each
 * handler loads the next image onto one face, shows the caption of the image before it, waits
 * eight seconds and starts the next storyboard. The two indices are shared by all handlers and
 * stay one apart, so a face is filled one step before its caption appears.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace VelvaNix.View.SubView
{
    /// <summary>
    /// Interaction logic for TutorialView.xaml
    /// </summary>
    public partial class TutorialView : UserControl
    {
        /// <summary>
        /// Section titles used as the Name of each slide, read once from the localized resources.
        /// </summary>
        private static readonly string _liveMeasurement = Properties.Resources.LiveMeasurements;
        private static readonly string _management = Properties.Resources.Management;
        private static readonly string _datastorage = Properties.Resources.DataStorage;
        private static readonly string _settings = Properties.Resources.Settings;
        /// <summary>
        /// Immutable record of one slide: section title, explanatory caption and picture.
        /// </summary>
        private class TutorialImage
        {
            public string Name { get; private set; }
            public string Comment { get; private set; }
            public BitmapImage Image { get; private set; }
            public TutorialImage(string name, string comment, BitmapImage image)
            {
                Name = name;
                Image = image;
                Comment = comment;
            }
        }

        /// <summary>
        /// InitImageList fills this once with 15 entries; the constructor's fixed indices 1 and 3
        /// need at least four.
        /// </summary>
        private readonly List<TutorialImage> _images = new List<TutorialImage>();
        /// <summary>
        /// Image to load onto the next face; after construction it is always one ahead of
        /// _currImageIndex, modulo the list count.
        /// </summary>
        private int _nextImageIndex;
        /// <summary>
        /// Image whose name and comment go into tbName2 and tbComment2 at the next step.
        /// </summary>
        private int _currImageIndex;

        public TutorialView()
        {
            InitializeComponent();

            InitImageList();
            // Starts at 2 because images 0, 1 and 3 are placed on faces below, and image 2 still
            // has no face.
            _nextImageIndex = 2;
            _currImageIndex = 0;

            imageBrushFront.ImageSource = _images[_currImageIndex].Image;
            imageBrushRight.ImageSource = _images[3].Image;
            imageBrushLeft.ImageSource = _images[1].Image;
            tbName2.Text = _images[_currImageIndex].Name;
            // The post-increment shows image 0's caption and leaves _currImageIndex at 1, one
            // behind _nextImageIndex.
            tbComment2.Text = _images[_currImageIndex++].Comment;
        }

        private void InitImageList()
        {
            // A German UI language selects files named image1.png and so on; any other language
            // selects image_en1.png and so on.
            string languageDE = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "image" : "image_en";
            // List order is slide order, and file numbers do not follow it: the third slide uses
            // file 6, then files 3, 4 and 5 follow.
            _images.Add(new TutorialImage(_liveMeasurement, Properties.Resources.tutorial1EasyMeasurementOnPC, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "1.png"))));
            _images.Add(new TutorialImage(_liveMeasurement, Properties.Resources.tutorial2FollowProgressOfMeasurement, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "2.png"))));
            _images.Add(new TutorialImage(_liveMeasurement, Properties.Resources.tutorial2GetInfosToYourConnectedSELROVIADevice, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "6.png"))));
            _images.Add(new TutorialImage(_liveMeasurement, Properties.Resources.tutorial3InsertExtras, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "3.png"))));
            _images.Add(new TutorialImage(_liveMeasurement, Properties.Resources.tutorial4AssignSite, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "4.png"))));
            _images.Add(new TutorialImage(_liveMeasurement, Properties.Resources.tutorial5ChooseYourMeasureValue, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "5.png"))));
            _images.Add(new TutorialImage(_liveMeasurement, Properties.Resources.tutorial6ChooseYourProgram, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "7.png"))));
            _images.Add(new TutorialImage(_liveMeasurement, Properties.Resources.tutorial7ChooseYourFuel, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "8.png"))));
            _images.Add(new TutorialImage(_management, Properties.Resources.tutorial8ManageCustomerEtc, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "9.png"))));
            _images.Add(new TutorialImage(_management, Properties.Resources.tutorial9AddNewCustomer, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "10.png"))));
            _images.Add(new TutorialImage(_management, Properties.Resources.tutorial10IntuitiveNavigation, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "11.png"))));
            _images.Add(new TutorialImage(_management, Properties.Resources.tutorial11ExportProtocolsAsCsvOrPdf, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "12.png"))));
            _images.Add(new TutorialImage(_management, Properties.Resources.tutorial12AddMeasureValuesAfterwards, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "13.png"))));
            _images.Add(new TutorialImage(_management, Properties.Resources.tutorial13AllExtras, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "14.png"))));
            _images.Add(new TutorialImage(_settings, Properties.Resources.tutorial14SettingsOnOnePlace, new BitmapImage(new Uri("pack://application:,,,/VelvaNix;component/Images/" + languageDE + "15.png"))));

        }

        /// <summary>
        /// Fills the back face and advances both indices. Example: on the first call,
        /// _nextImageIndex 2 puts image 2 on the back face and the caption shows image 1, leaving
        /// the indices at 3 and 2.
        /// </summary>
        private async void RotateCube90_Completed(object sender, EventArgs e)
        {
            imageBrushBack.ImageSource = _images[_nextImageIndex++].Image;
            tbName2.Text = _images[_currImageIndex].Name;
            tbComment2.Text = _images[_currImageIndex++].Comment;
            // Each index wraps to 0 on reaching the count; with 15 images, _nextImageIndex goes
            // from 14 to 15 to 0 while _currImageIndex becomes 14, and the following step wraps
            // that one.
            if (_nextImageIndex == _images.Count)
            {
                _nextImageIndex = 0;
            }
            if (_currImageIndex == _images.Count)
            {
                _currImageIndex = 0;
            }

            // ConfigureAwait(true) resumes on the UI thread, which FindResource and
            // Storyboard.Begin need after the eight-second pause.
            await Task.Delay(TimeSpan.FromSeconds(8)).ConfigureAwait(true);
            // The key must name a Storyboard resource; FindResource throws when the key is
            // missing.
            var sb = this.FindResource("RotateCube180") as Storyboard;
            // Begin(this) resolves the storyboard's named targets within this control.
            sb.Begin(this);
        }

        /// <summary>
        /// Same step as RotateCube90_Completed, but it fills the right face and then starts
        /// RotateCube270.
        /// </summary>
        private async void RotateCube180_Completed(object sender, EventArgs e)
        {
            imageBrushRight.ImageSource = _images[_nextImageIndex++].Image;
            tbName2.Text = _images[_currImageIndex].Name;
            tbComment2.Text = _images[_currImageIndex++].Comment;
            if (_nextImageIndex == _images.Count)
            {
                _nextImageIndex = 0;
            }
            if (_currImageIndex == _images.Count)
            {
                _currImageIndex = 0;
            }

            await Task.Delay(TimeSpan.FromSeconds(8)).ConfigureAwait(true);
            var sb = this.FindResource("RotateCube270") as Storyboard;
            sb.Begin(this);
        }

        /// <summary>
        /// Same step, filling the front face and then starting RotateCube360.
        /// </summary>
        private async void RotateCube270_Completed(object sender, EventArgs e)
        {
            imageBrushFront.ImageSource = _images[_nextImageIndex++].Image;
            tbName2.Text = _images[_currImageIndex].Name;
            tbComment2.Text = _images[_currImageIndex++].Comment;
            if (_nextImageIndex == _images.Count)
            {
                _nextImageIndex = 0;
            }
            if (_currImageIndex == _images.Count)
            {
                _currImageIndex = 0;
            }

            await Task.Delay(TimeSpan.FromSeconds(8)).ConfigureAwait(true);
            var sb = this.FindResource("RotateCube360") as Storyboard;
            sb.Begin(this);
        }

        /// <summary>
        /// Same step, filling the left face and restarting RotateCube90, so the storyboard sequence
        /// repeats.
        /// </summary>
        private async void RotateCube360_Completed(object sender, EventArgs e)
        {
            imageBrushLeft.ImageSource = _images[_nextImageIndex++].Image;
            tbName2.Text = _images[_currImageIndex].Name;
            tbComment2.Text = _images[_currImageIndex++].Comment;

            if (_nextImageIndex == _images.Count)
            {
                _nextImageIndex = 0;
            }
            if (_currImageIndex == _images.Count)
            {
                _currImageIndex = 0;
            }
            await Task.Delay(TimeSpan.FromSeconds(8)).ConfigureAwait(true);
            var sb = this.FindResource("RotateCube90") as Storyboard;
            sb.Begin(this);
        }
    }
}
