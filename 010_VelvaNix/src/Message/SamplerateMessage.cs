/*
 * MvvmLight message carrying a single logging interval, fixed at construction because its setter
 * is private.
 */
using GalaSoft.MvvmLight.Messaging;
using System;

namespace VelvaNix.Message
{
    public class SamplerateMessage : MessageBase
    {
        public TimeSpan LogInterval { get; private set; }

        public SamplerateMessage(TimeSpan logInterval)
        {
            LogInterval = logInterval;
        }
    }
}
