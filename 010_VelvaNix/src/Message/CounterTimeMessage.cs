/*
 * MvvmLight message carrying a nullable TimeSpan and an optional callback that takes a TimeSpan;
 * both are fixed at construction.
 */
using GalaSoft.MvvmLight.Messaging;
using System;

namespace VelvaNix.Message
{
    public class CounterTimeMessage : MessageBase
    {
        public TimeSpan? TimeSpan { get; private set; }
        public Action<TimeSpan> OnFinished { get; private set; }

        public CounterTimeMessage(TimeSpan? timeSpan, Action<TimeSpan> onFinished = null)
        {
            TimeSpan = timeSpan;
            OnFinished = onFinished;
        }
    }
}
