/*
 * A distinct message type with the same SelectItemListParameter payload, so recipients can
 * register for it apart from its base.
 */
using VelvaNix.Helper;

namespace VelvaNix.Message
{
    public class SelectControlMessage : SelectParameterMessage
    {
        public SelectControlMessage(SelectItemListParameter parameter) : base(parameter)
        {
        }
    }
}
