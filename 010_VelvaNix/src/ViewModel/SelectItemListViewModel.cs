/*
 * Presents a searchable, name-sorted list of ISelection items and reports the user's pick. Init
 * fills the list when a SelectParameterMessage arrives, unless a subclass registers otherwise. It
 * also stores where the result goes: a messenger token if Message is set, otherwise the
 * OnSelection callback. Picking an item, or cancelling with null, passes the result through
 * SendOrInvoke.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELROVIA.DADEx.Interface;
using VelvaNix.Message;
using System.Linq;
using VelvaNix.Helper;
using VelvaNix.Properties;

namespace VelvaNix.ViewModel
{
    public class SelectItemListViewModel : ViewModelBase
    {
        public const string MeasurementSelected = "MeasurementSelected";
        public const string FuelSelected = "FuelSelected";

        private string _message;
        private Action<ISelection> _onSelection;
        private List<ISelection> _orgItems;
        private ObservableCollection<ISelection> _items;
        private string _title;
        private ISelection _selection;
        private string _searchText;

        public SelectItemListViewModel()
        {
           // Runs from the base constructor, so an override executes before any subclass
           // constructor body.
           RegisterMessage();
        }

        public ObservableCollection<ISelection> Items
        {
            get { return _items; }
            private set
            {
                Set(ref _items, value);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                Set(ref _title, value);
            }
        }

        public ISelection Selection
        {
            get { return _selection; }

            set
            {
                // Forwards only a changed, non-null pick, so resetting to null in Init sends
                // nothing.
                if (Set(ref _selection, value) &&
                    _selection != null) SendOrInvoke(_selection);
            }
        }

        public string SearchText
        {
            get { return _searchText; }

            set
            {
                // Every change of text re-filters the list at once.
                if (Set(ref _searchText, value))
                    SearchCommand.Execute(null);
            }
        }

        protected void Init(SelectItemListParameter parameter)
        {
            IList<ISelection> sortedList = GetSortedList(parameter);

            // A separate copy keeps the full list, so each search filters from all items and not
            // from the previous result.
            _orgItems = new List<ISelection>(sortedList);
            Items = new ObservableCollection<ISelection>(sortedList);

            _message = parameter.Message;
            _onSelection = parameter.OnSelection;
            Title = parameter.Title;
            Selection = null;
        }

        protected virtual void RegisterMessage()
        {
            MessengerInstance.Register<SelectParameterMessage>(this, msg => { if(msg?.Parameter != null) Init(msg.Parameter); });
        }

        protected virtual IList<ISelection> GetSortedList(SelectItemListParameter parameter) => parameter.Items.OrderBy(item => item.Name).ToList();

        private void SendOrInvoke(ISelection selection)
        {
            // The token wins over the callback when both are present.
            if (_message != null) MessengerInstance.Send(selection, _message);

            else
            {
                _onSelection?.Invoke(selection);
            }
        }

        public ICommand SearchCommand => new RelayCommand(() =>
        {
            if (SearchText != null)
            {
                Items.Clear();

                // Case-insensitive substring match on Name. An empty search text matches every
                // item, and a null one leaves the list as it is.
                var searchedList = _orgItems.Where(t => t.Name.ToUpperInvariant().Contains(SearchText.ToUpperInvariant())).ToList();
                
                searchedList.ForEach(l => Items.Add(l));
            }
        });

        /// <summary>
        /// Passes null, so a listener or callback receives a cancel as a null selection.
        /// </summary>
        public RelayCommand CancelCommand => new RelayCommand(() => SendOrInvoke(null));
    }
}
