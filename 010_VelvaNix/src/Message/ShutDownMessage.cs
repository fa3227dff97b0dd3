/*
 * MvvmLight message carrying a single read-only boolean flag set at construction.
 */
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.Message
{
    public class ShutDownMessage : MessageBase
    {
        public bool ShutDown { get; }

        public ShutDownMessage(bool shutDown)
        {
            ShutDown = shutDown;
        }
    }
}
