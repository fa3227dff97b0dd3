using GalaSoft.MvvmLight;

// Declared in VelvaNix.PdfService.Pdf, the namespace the writers and creators import it from.
namespace VelvaNix.PdfService.Pdf
{
    /// <summary>
    /// The options of one PDF export: what goes into the report, and which of these options the
    /// export dialog offers (the ...Visible flags). The creator fills it, the dialog edits it and the
    /// writers read it.
    /// </summary>
    public class IncludeProperties : ObservableObject
    {
        private bool _includeCustomerInfo, _includeCustomerInfoVisible, _includeSiteInfo;
        private bool _includeAllSites, _includeAllSitesVisible, _includeAllMeasurements, _includeAllMeasurementsVisible;
        private bool _includeComment, _includeCommentVisible, _includeGraph, _rotateGraph;
        private bool _createPDFBatch, _createPDFBatchVisible;
        private bool _useAvgValues, _useAvgValuesVisible, _useMarkedAvgValues, _markedAvgValuesReadOnly = true;
        private bool _selectedGraphSection, _selectedGraphSectionVisible;

        public bool IncludeCustomerInfo { get => _includeCustomerInfo; set => Set(ref _includeCustomerInfo, value); }
        public bool IncludeCustomerInfoVisible { get => _includeCustomerInfoVisible; set => Set(ref _includeCustomerInfoVisible, value); }
        public bool IncludeSiteInfo { get => _includeSiteInfo; set => Set(ref _includeSiteInfo, value); }
        public bool IncludeAllSites { get => _includeAllSites; set => Set(ref _includeAllSites, value); }
        public bool IncludeAllSitesVisible { get => _includeAllSitesVisible; set => Set(ref _includeAllSitesVisible, value); }
        public bool IncludeAllMeasurements { get => _includeAllMeasurements; set => Set(ref _includeAllMeasurements, value); }
        public bool IncludeAllMeasurementsVisible { get => _includeAllMeasurementsVisible; set => Set(ref _includeAllMeasurementsVisible, value); }
        public bool IncludeComment { get => _includeComment; set => Set(ref _includeComment, value); }
        public bool IncludeCommentVisible { get => _includeCommentVisible; set => Set(ref _includeCommentVisible, value); }
        public bool IncludeGraph { get => _includeGraph; set => Set(ref _includeGraph, value); }
        public bool RotateGraph { get => _rotateGraph; set => Set(ref _rotateGraph, value); }

        /// <summary>
        /// One PDF file per measurement into a folder, instead of one document.
        /// </summary>
        public bool CreatePDFBatch { get => _createPDFBatch; set => Set(ref _createPDFBatch, value); }
        public bool CreatePDFBatchVisible { get => _createPDFBatchVisible; set => Set(ref _createPDFBatchVisible, value); }

        /// <summary>
        /// The table shows averages instead of the last values; with UseMarkedAvgValues the average
        /// runs over the range marked in the graph.
        /// </summary>
        public bool UseAvgValues { get => _useAvgValues; set => Set(ref _useAvgValues, value); }
        public bool UseAvgValuesVisible { get => _useAvgValuesVisible; set => Set(ref _useAvgValuesVisible, value); }
        public bool UseMarkedAvgValues { get => _useMarkedAvgValues; set => Set(ref _useMarkedAvgValues, value); }
        public bool MarkedAvgValuesReadOnly { get => _markedAvgValuesReadOnly; set => Set(ref _markedAvgValuesReadOnly, value); }

        /// <summary>
        /// The graph shows only the section selected on screen.
        /// </summary>
        public bool SelectedGraphSection { get => _selectedGraphSection; set => Set(ref _selectedGraphSection, value); }
        public bool SelectedGraphSectionVisible { get => _selectedGraphSectionVisible; set => Set(ref _selectedGraphSectionVisible, value); }
    }
}
