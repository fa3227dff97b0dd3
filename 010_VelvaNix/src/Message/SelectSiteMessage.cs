/*
 * Assembly-internal MvvmLight message carrying only a settable string token.
 */
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.Message
{
    internal class SelectSiteMessage : MessageBase
    {
        public string MessageToken { get; set; }
    }
}
