/*
 * MvvmLight message carrying a SelectedValues object and two parameterless callbacks, AddValues
 * and CallReturn, for the recipient to invoke. All three are fixed at construction by private
 * setters.
 */
using CommandCommunication.SelectedControl;
using GalaSoft.MvvmLight.Messaging;
using System;

namespace VelvaNix.Message
{
    public class SelectionCallbackMessage : MessageBase
    {
        public SelectedValues SelectedValues { get; private set; }

        public Action AddValues { get; private set; }

        public Action CallReturn { get; private set; }

        public SelectionCallbackMessage(SelectedValues selectedValues, Action addValues, Action callReturn)
        {
            SelectedValues = selectedValues;
            AddValues = addValues;
            CallReturn = callReturn;
        }
    }
}
