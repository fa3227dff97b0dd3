/*
 * MvvmLight message that hands a parameterless Action to whichever recipient handles it.
 */
using GalaSoft.MvvmLight.Messaging;
using System;

namespace VelvaNix.Message
{
    public class ActionMessage : MessageBase
    {
        public Action Action { get; set; }

        public ActionMessage(Action action)
        {
            Action=action;
        }
    }
}
