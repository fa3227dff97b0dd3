/*
 * MvvmLight message pairing a SelectedValues object with an ItemVisibility value. Both are set
 * once in the constructor, and their private setters keep them from changing afterwards.
 */
using CommandCommunication.SelectedControl;
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.Message
{
    public class SelectedValuesMessage : MessageBase
    {
        public SelectedValues SelectedValues { get; private set; }

        public ItemVisibility ItemVisibility { get; private set; }

        public SelectedValuesMessage(SelectedValues selectedValues, ItemVisibility itemVisibility)
        {
            SelectedValues = selectedValues;
            ItemVisibility = itemVisibility;
        }
    }
}
