/*
 * MvvmLight message with no payload, so its type alone carries its meaning.
 */
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.Message
{
    public class PrepareShutdownMessage : MessageBase
    {
    }
}
