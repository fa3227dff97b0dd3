/*
 * MvvmLight message carrying only a string token, set through its constructor.
 */
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.Message
{
    public class AddCommentMessage : MessageBase
    {
        public string MessageToken { get; set; }

        public AddCommentMessage(string messageToken)
        {
            MessageToken = messageToken;
        }
    }
}
