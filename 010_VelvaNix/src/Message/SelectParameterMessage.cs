/*
 * MvvmLight message carrying a SelectItemListParameter, set in the constructor but replaceable
 * later through its public setter.
 */
using GalaSoft.MvvmLight.Messaging;
using VelvaNix.Helper;

namespace VelvaNix.Message
{
    public class SelectParameterMessage : MessageBase
    {
        public SelectItemListParameter Parameter { get; set; }

        public SelectParameterMessage(SelectItemListParameter parameter)
        {
            Parameter = parameter;
        }
    }
}
