/*
 * Pairs a display text with an SslProtocols value for a selection list; both are fixed at
 * construction.
 */
using System.Security.Authentication;

namespace MqttCommunication.Types
{
    public sealed class TlsVersionModel
    {
        public TlsVersionModel(string displayName, SslProtocols value)
        {
            DisplayName = displayName;
            Value = value;
        }

        public string DisplayName { get; }

        public SslProtocols Value { get; }
    }
}
