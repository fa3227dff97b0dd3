/*
 * Lets the user reorder the selected values of a control and swap one value for another. Init runs
 * when a ValueSettingsParameter message arrives and takes the control and the starting tab. It
 * sends the control's TableValues and GraphValues, each with two callbacks, under the
 * TableSelection and GraphSelection tokens, then sets the Table and Graph captions.
 * AddSelectableCall switches to index 2, and ReturnCall goes back to the previous tab. Swapping
 * sends the selectable list to SelectItemListViewModel with a callback, and the picked item
 * replaces the chosen one in SelectedCollection.
 */
using System;
using System.Collections.ObjectModel;
using CommandCommunication.SelectedControl;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.DADEx.Interface;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Properties;

namespace VelvaNix.ViewModel
{
    /// <summary>
    /// Helper View to reorder or swap the selected values
    /// </summary>
    public class ValueSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// The entry picked for replacement by SwapValueCommand, read when the list calls
        /// OnSwapSelection back.
        /// </summary>
        private ISelection _swapSelection;

        /// <summary>
        /// The tab to return to from the page at index 2.
        /// </summary>
        private int _previousIndex;

        private int _selectedIndex;

        private ObservableCollection<string> _items;


        public ValueSettingViewModel()
        {
            MessengerInstance.Register<ValueSettingsParameter>(this, msg => { if(msg != null) Init(msg); });
        }

        private ObservableCollection<ISelection> _selectedCollection;

        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }

            set
            {
                // Recorded only on a real change, so setting the same index again keeps the return
                // target. For example, from index 1, AddSelectableCall stores 1 and ReturnCall
                // goes back to 1.
                if (value != _selectedIndex)
                    _previousIndex = _selectedIndex;

                Set(ref _selectedIndex, value);
            }
        }

        public void Init(ValueSettingsParameter message)
        {
            SelectedControl = message.SelectedControl;
            SelectedIndex = message.SelectedIndex;

            MessengerInstance.Send(new SelectionCallbackMessage(SelectedControl.TableValues, AddSelectableCall, ReturnCall), "TableSelection");
            MessengerInstance.Send(new SelectionCallbackMessage(SelectedControl.GraphValues, AddSelectableCall, ReturnCall), "GraphSelection");
            
            Items = new ObservableCollection<string> { Resources.Table, Resources.Graph };
        }
        // call from selection page
        private void AddSelectableCall() => SelectedIndex = 2;
        // return call from selection page
        private void ReturnCall() => SelectedIndex = _previousIndex;

        public BaseSelectedControl SelectedControl { get; private set; }

        public ObservableCollection<string> Items
        {
            get { return _items; }

            protected set
            {
                Set(ref _items, value);
            }
        }

        public ObservableCollection<ISelection> SelectedCollection
        {
            get
            {
                return _selectedCollection;
            }

            set
            {
                Set(ref _selectedCollection, value);
            }
        }

        public ObservableCollection<ISelection> SelectableCollection { get; set; }

        public void OnSwapSelection(ISelection selection)
        {
            // A cancel from the list arrives as null and changes nothing.
            if (_swapSelection == null || selection == null) return;

            int index = SelectedCollection.IndexOf(_swapSelection);

            // The chosen item takes the old one's position, and the old one goes back to the
            // selectable pool.
            if (index >= 0)
            {
                SelectedCollection[index] = selection;

                SelectableCollection.Remove(selection);
                SelectableCollection.Add(_swapSelection);
            }
        }

        public RelayCommand<object> MoveUpCommand => 
            new RelayCommand<object>(parameter =>
            {
                ISelection selection = parameter as ISelection;

                if (selection != null)
                {
                    int index = SelectedCollection.IndexOf(selection);

                    if (index > 0)
                    {
                        try
                        {
                            SelectedCollection.Move(index, index - 1);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            });

        public RelayCommand<object> MoveDownCommand => 
            new RelayCommand<object>(parameter =>
            {
                ISelection selection = parameter as ISelection;

                if (selection != null)
                {
                    int index = SelectedCollection.IndexOf(selection);

                    // Stops at Count - 2 so the last value does not move past the trailing entry.
                    // With 5 entries, the one at index 3 stays put while indices 0 to 2 can move
                    // down by one.
                    if (index !=
                        SelectedCollection.Count - 2  //Number of values - 2 (depends on the BlankSelection)
                        )
                    {
                        // A move out of range, such as for an item not in the list (index -1),
                        // throws and is swallowed, so the list stays unchanged.
                        try
                        {
                            SelectedCollection.Move(index, index + 1);
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            });

        public RelayCommand<object> SwapValueCommand => 
            new RelayCommand<object>(item =>
            {
                _swapSelection = item as ISelection;

                if (_swapSelection != null)
                {
                    // Message is null, so SelectItemListViewModel calls OnSwapSelection instead of
                    // sending the pick through the messenger.
                    MessengerInstance.Send(new SelectParameterMessage(new SelectItemListParameter
                    {
                        Items = SelectableCollection,
                        OnSelection = OnSwapSelection,

                        Message = null,
                        Title = "TEST2"
                    }));
                }
            });
    }
}
