/*
 * Carries Type, InputFile and OutputFile strings. Its constructor takes an argument array but, as
 * shown, assigns none of them, so all three stay null.
 */
using GalaSoft.MvvmLight.Messaging;

namespace VelvaNix.Message
{
    public class CymemexArgumentsMessage : MessageBase
    {
        public string Type { get; }
        public string InputFile { get; }
        public string OutputFile { get; }

        public CymemexArgumentsMessage(string[] args)
        {
            if (args.Length > 2)
            {
            }
        }
    }
}
