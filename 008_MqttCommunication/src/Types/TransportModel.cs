/*
 * Pairs a display text with a Transport value for a selection list; both are fixed at
 * construction.
 */
namespace MqttCommunication.Types
{
    public sealed class TransportModel
    {
        public TransportModel(string displayName, Transport transport)
        {
            DisplayName = displayName;
            Transport = transport;
        }

        public string DisplayName { get; }

        public Transport Transport { get; }
    }
}
