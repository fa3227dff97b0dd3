using GalaSoft.MvvmLight;
using VelvaNix.CSVServices;

namespace VelvaNix.ViewModel.SubViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class CSVImportGeneralViewModel : ViewModelBase
    {
        /// <summary>
        /// Import page index: 0 on show, 1 once the CSV data is parsed, 2 once an importer is
        /// chosen.
        /// </summary>
        private int _selectedIndex;

        /// <summary>
        /// Initializes a new instance of the CSVImportGeneralViewModel class.
        /// </summary>
        public CSVImportGeneralViewModel()
        {
            SelectedIndex = 0;

            MessengerInstance.Register(this, ViewModelLocator.ShowWindowCSVImport, (object obj) => SelectedIndex = 0);
            MessengerInstance.Register(this, (CSVDataMessage csvdataMessage) => SelectedIndex = 1);
            MessengerInstance.Register(this, (CSVImporter csvImporter) => SelectedIndex = 2);
        }

        #region Properties

        public int SelectedIndex
        {
            get => _selectedIndex;
            set => Set(ref _selectedIndex, value);
        }

        #endregion
    }
}
