/*
 * Carries one immutable flag through the MvvmLight messenger, telling receivers whether a backup
 * finished.
 */
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.Message
{
    public class BackupCompletedMessage : MessageBase
    {
        public BackupCompletedMessage(bool completed)
        {
            Completed = completed;
        }

        public bool Completed { get; }
    }
}
