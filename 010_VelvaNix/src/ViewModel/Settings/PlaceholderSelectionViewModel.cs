using System;
using System.Collections.Generic;
using System.Linq;
using DadexModels.XmlResources;
using GalaSoft.MvvmLight;
using SELROVIA.DADEx.XmlResources;

namespace VelvaNix.ViewModel.Settings
{
    /// <summary>
    /// DataContext of PlaceholderSelectionView, which AppSettingsViewModel.OpenPlaceholderSelectionCommand
    /// shows next to the opened Word template: the placeholders the reports fill
    /// (DadexModels.XmlResources.Placeholder.xml), filtered by the view's txtFilter.
    /// </summary>
    public class PlaceholderSelectionViewModel : ViewModelBase
    {
        private readonly List<PlaceholderItem> _placeholders = new XmlResourceLoader<Placeholders>("DadexModels.XmlResources.Placeholder.xml").XMLFields.Auswahl;
        private string _filterText;

        /// <summary>
        /// A placeholder is listed when its report, text or comment holds this text, in any case.
        /// </summary>
        public string FilterText
        {
            get { return _filterText; }
            set
            {
                Set(ref _filterText, value);
                RaisePropertyChanged(() => PlaceholderItems);
            }
        }

        public IEnumerable<PlaceholderItem> PlaceholderItems => _placeholders.Where(p => string.IsNullOrEmpty(FilterText) || new[] { p.Function, p.Placeholder, p.Comment }.Any(t => t.IndexOf(FilterText, StringComparison.OrdinalIgnoreCase) >= 0));
    }
}
