namespace MqttCommunication.Types
{
    /// <summary>
    /// How the broker is reached.
    /// </summary>
    public enum Transport
    {
        TCP,
        WebSocket
    }
}
