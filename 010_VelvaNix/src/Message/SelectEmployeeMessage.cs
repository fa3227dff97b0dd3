/*
 * MvvmLight message carrying only a settable string token, with no constructor arguments.
 */
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.Message
{
    public class SelectEmployeeMessage : MessageBase
    {
        public string MessageToken { get; set; }
    }
}
