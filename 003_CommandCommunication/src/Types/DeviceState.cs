namespace CommandCommunication.Types
{
    /// <summary>
    /// A device starts Disconnected (the default), and the program counts every device in another
    /// state as connected.
    /// </summary>
    public enum DeviceState
    {
        Disconnected,
        None,
        Idle,
        Zero,
        Connecting,
        ConnectionProcess,
        Connected,
        NotConnected,
        PortAlreadyUsed,
        Starting,
        Started,
        Logging,
        Stopped,
        Reset,
        Away,
        Measuring,
        Recording,
        Control,
        OnStop,
        MeasurementStarted,
        MeasurementStopped,
        PurgingStarted,
        Updating
    }
}
