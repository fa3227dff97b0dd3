using CommandCommunication.SelectedControl;
using CommandCommunication.Types;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CommandCommunication.Interface
{
    /// <summary>
    /// One measurement, live from a device or loaded from the database, with its values and the
    /// control that decides what is shown.
    /// </summary>
    public interface IMeasurementContainer
    {
        event Action<DeviceState> DeviceStateChanged;

        event Action<IMeasurementContainer> LoadingFinished;

        IMRUDeviceModel Device { get; }

        IList<IMeasureValue> AllValues { get; }

        BaseSelectedControl SelectedControl { get; }

        ConnectionType ConnectionType { get; }

        string ConnectionDescription { get; }

        int MeasureType { get; }

        string GetDescription();

        Task Connect(Action<IMeasurementContainer> onSuccess, Action<Exception> onError);
    }
}
