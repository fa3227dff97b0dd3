/*
 * Base for editing an ordered list of selected values against a pool of selectable ones.
 * Subclasses supply a SelectedValues object and two callbacks. The two collections are rebuilt
 * from that object, and every add, delete or drag reorder writes the selected list back through
 * OnSelectedChange. Adding goes through a SelectItemListParameter message whose selection callback
 * is OnAddSelection. An ActionMessage on the value-settings token enables LeaveSubMenuCommand,
 * which runs that message's action.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using CommandCommunication.SelectedControl;
using SELROVIA.DADEx.Interface;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Behaviours;
using VelvaNix.Helper;
using VelvaNix.Message;
using VelvaNix.Properties;

namespace VelvaNix.ViewModel.SubViewModel
{
    public abstract class ValueSelectionViewModel : SelectableViewModel
    {
        /// <summary>
        /// Null until a selection message arrives; dragging, adding and deleting all call through
        /// it.
        /// </summary>
        protected SelectedValues _selectedValues;
        protected Action _onReturn;
        protected Action _onAddValues;
        private string _isDragged = DragDropBehavior.NotDragged;
        private ActionMessage _actionMsg;

        protected ValueSelectionViewModel()
        {
            MessengerInstance.Register<ActionMessage>(this, ViewModelLocator.ValueSettingsActionToken, msg =>
            {
                _actionMsg = msg;
                LeaveSubMenuCommand.RaiseCanExecuteChanged();
            });
        }

        private ObservableCollection<ISelection> _selectedCollection;

        public ObservableCollection<ISelection> SelectedCollection
        {
            get => _selectedCollection;
            set => Set(ref _selectedCollection, value);
        }

        public ObservableCollection<ISelection> SelectableCollection
        {
            get;
            set;
        }

        private ISelection _selectedValue;

        public ISelection SelectedValue
        {
            get => _selectedValue;
            set
            {
                // Picking the add entry does not keep it selected: the selection is cleared and
                // the add flow starts instead.
                if (Set(ref _selectedValue, value) && _selectedValue != null)
                {
                    if (_selectedValue.IsAddItem)
                    {
                        SelectedValue = null;
                        AddValueCommand.Execute(null);
                    }
                }
            }
        }

        public string IsDragged
        {
            get => _isDragged;
            set
            {
                // The isDragged value is never stored; it only pushes the current, reordered
                // SelectedCollection back. Any other value is stored.
                if (value == DragDropBehavior.isDragged)
                {
                    _selectedValues.OnSelectedChange(SelectedCollection.AsEnumerable<ISelection>());
                }
                else
                {
                    _isDragged = value;
                }
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set => Set(ref _description, value);
        }

        protected void OnSelectedValuesChanged(SelectedValues selectedValues)
        {
            _selectedValues = selectedValues;
            // Both collections are replaced by new instances, but SelectableCollection raises no
            // change notification, so bindings see the new list only when they read it again.
            SelectedCollection =
                new ObservableCollection<ISelection>(selectedValues.GetSelectedValue().Cast<ISelection>());
            SelectableCollection =
                new ObservableCollection<ISelection>(selectedValues.GetSelectableValues().Cast<ISelection>());
        }

        public void OnAddSelection(ISelection selection)
        {
            if (selection != null)
            {
                // Moves the item from the pool to the selection, then pushes the new order.
                SelectedCollection.Add(selection);
                SelectableCollection.Remove(selection);
                _selectedValues.OnSelectedChange(SelectedCollection.AsEnumerable<ISelection>());
            }

            // Called even when nothing was picked, so the caller always gets control back.
            _onReturn?.Invoke();
        }

        private static void ShowFirstSelectMessage()
        {
            MessageBox.Show("Bitte wählen Sie zuerst einen Messwert aus");
        }

        /// <summary>
        /// Each read builds a new command instance.
        /// </summary>
        public RelayCommand<object> DeleteCommand =>
            new RelayCommand<object>(parameter =>
            {
                if (parameter is ISelection selection)
                {
                    switch (selection)
                    {
                        case ISelection _:
                            break;
                        default:
                            ShowFirstSelectMessage();
                            return;
                    }

                    if (selection.IsAddItem)
                    {
                        AddValueCommand.Execute(null);
                    }
                    else
                    {
                        SelectedValue = null;
                        // The item goes back to the pool only if it was actually in the selection.
                        if (SelectedCollection.Remove(selection))
                            SelectableCollection.Add(selection);
                        _selectedValues.OnSelectedChange(SelectedCollection.AsEnumerable<ISelection>());
                    }
                }
            });

        public RelayCommand AddValueCommand => new RelayCommand(() =>
        {
            // A trailing add entry is removed from the selection before the picker opens.
            if (SelectedCollection.Count > 0 && SelectedCollection[SelectedCollection.Count - 1].IsAddItem)
            {
                SelectedCollection.RemoveAt(SelectedCollection.Count - 1);
            }

            var para = new SelectItemListParameter
            {
                Items = SelectableCollection,
                OnSelection = OnAddSelection,
                Message = null,
                Title = Resources.PleaseAddValueToSelection
            };
            // The add callback runs before the picker message is sent.
            _onAddValues?.Invoke();
            MessengerInstance.Send(new SelectParameterMessage(para));
        });

        public RelayCommand GoBack => new RelayCommand(() => _onReturn?.Invoke());

        private RelayCommand _leaveSubMenuCommand;

        public RelayCommand LeaveSubMenuCommand =>
            _leaveSubMenuCommand ??= new RelayCommand(() => _actionMsg?.Action?.Invoke(), () => _actionMsg != null);
    }
}
