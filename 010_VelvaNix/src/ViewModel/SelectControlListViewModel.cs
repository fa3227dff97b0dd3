/*
 * Lists controls for selection. It listens for SelectControlMessage instead of the base
 * SelectParameterMessage, and it narrows the items before sorting them by name.
 */
using CommandCommunication.SelectedControl;
using GalaSoft.MvvmLight.Messaging;
using SELROVIA.DADEx.Interface;
using VelvaNix.Helper;
using VelvaNix.Message;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.ViewModel
{
    public class SelectControlListViewModel : SelectItemListViewModel
    {
        protected override void RegisterMessage()
        {
            MessengerInstance.Register<SelectControlMessage>(this, msg => { if(msg?.Parameter != null) Init(msg.Parameter); });
        }

        protected override IList<ISelection> GetSortedList(SelectItemListParameter parameter)
        {
            // Drops a fixed set of ValueIDs and any control whose IsAvailable is false. Every item
            // must be a ControlsSelection, or the cast throws.
            return parameter.Items
                .Where(item => item.ValueID != 0
                && item.ValueID != 3
                && item.ValueID != 5
                && item.ValueID != 6
                && item.ValueID != 10
                && item.ValueID != 11
                && item.ValueID != 14
                && item.ValueID != 15
                && ((ControlsSelection)item).IsAvailable)
                .OrderBy(i => i.Name).ToList();
        }
    }
}
