/*
 * Holds the tab state shared by measurement views: a MeasurementContainer, the tab captions and
 * the selected tab index. Setting SelectedIndex remembers the last Table or Graph tab for
 * UndoSelectedIndex and broadcasts whether the select button is enabled. A ShutDownMessage
 * triggers Cleanup.
 */
using DadexModels.Model;
using GalaSoft.MvvmLight;
using SELROVIA.DADEx.Interface;
using VelvaNix.Message;
using VelvaNix.Properties;
using System.Collections.Generic;


namespace VelvaNix.ViewModel
{
    public abstract class BaseMeasurementViewModel : ViewModelBase
    {
        protected static readonly List<string> itemsWithGraph = new List<string> { Resources.Table, Resources.Graph, Resources.Extras };

        /// <summary>
        /// Slot 1 is an empty string so that Table and Extras keep the same indices as in the list
        /// with a graph.
        /// </summary>
        protected static readonly List<string> itemsWithoutGraph = new List<string> { Resources.Table, "", Resources.Extras };

        private MeasurementContainer _container;

        private int _previousSelectedIndex;
        private int _selectedIndex;

        protected BaseMeasurementViewModel()
        {
            MessengerInstance.Register<ShutDownMessage>(this, msg => Cleanup());
        }

        public virtual MeasurementContainer Container
        {
            get
            {
                return _container;
            }

            set
            {
                Set(ref _container, value);
            }
        }

        public List<string> Items
        {
            get
            {
                return _items;
            }

            protected set
            {
                Set(ref _items, value);
            }
        }

        private List<string> _items = itemsWithGraph;

        /// <summary>
        /// Sets and gets the SelectedIndex property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public virtual int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }

            set
            {
                // Only indices 0 and 1 become the undo target: going from 1 to 2 stores 1, and
                // going on from 2 to 0 keeps 1.
                _previousSelectedIndex = _selectedIndex < 2 ? _selectedIndex : _previousSelectedIndex;

                // Without a Graph caption, a request for index 1 falls back to the Table tab at 0.
                if (Items.IndexOf(Resources.Graph) == -1 && value == 1)
                {
                    Set(ref _selectedIndex, 0);
                } 
                else
                {
                    Set(ref _selectedIndex, value);
                }

                // Sends true under the EnableSelectButton token for every index except 2.
                MessengerInstance.Send(_selectedIndex != 2, "EnableSelectButton");
            }
        }

        protected virtual void UndoSelectedIndex()
        {
            SelectedIndex = _previousSelectedIndex;
        }
    }
}
