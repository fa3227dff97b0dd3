using GalaSoft.MvvmLight;
using VelvaNix.Interface;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelvaNix.Model
{
    /// <summary>
    /// An entry of the data-storage import tree (a site, a measurement, a series of measurements).
    /// Selecting an entry selects its children; a child's change of selection is passed up as a
    /// SelectionChanged of its parent, whose own selection then says whether any child is selected.
    /// </summary>
    public abstract class DataExchangeItem : ObservableObject, IDataExchangeItem
    {
        private string _label;
        private string _status;
        private bool _isSelected;

        public event Action<IDataExchangeItem> SelectionChanged;

        public string Label
        {
            get => _label;
            set => Set(ref _label, value);
        }

        public string Status
        {
            get => _status;
            set => Set(ref _status, value);
        }

        public ObservableCollection<IDataExchangeItem> Items { get; protected set; } = new ObservableCollection<IDataExchangeItem>();

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (Set(ref _isSelected, value))
                {
                    foreach (var item in Items.ToList())
                    {
                        item.IsSelected = value;
                    }
                    SelectionChanged?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// The selected measurements below this entry, or 1 for a selected entry without children.
        /// </summary>
        public virtual int GetCountOfSelected() =>
            Items.Count > 0 ? Items.Sum(item => item.GetCountOfSelected()) : (IsSelected ? 1 : 0);

        public abstract bool SaveToDB();

        /// <summary>
        /// Handler for the SelectionChanged of a child.
        /// </summary>
        protected internal virtual void OnSelectionChanged(IDataExchangeItem item)
        {
            var anySelected = Items.Any(i => i.IsSelected);
            if (_isSelected != anySelected)
            {
                _isSelected = anySelected;
                RaisePropertyChanged(nameof(IsSelected));
            }
            SelectionChanged?.Invoke(this);
        }

        public object Clone()
        {
            var clone = (DataExchangeItem)MemberwiseClone();
            HandleCloned(clone);
            return clone;
        }

        /// <summary>
        /// The clone gets its own list of children and no subscribers.
        /// </summary>
        protected virtual void HandleCloned(DataExchangeItem clone)
        {
            clone.SelectionChanged = null;
            clone.Items = new ObservableCollection<IDataExchangeItem>(Items);
        }
    }
}
