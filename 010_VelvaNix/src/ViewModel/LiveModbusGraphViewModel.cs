using GalaSoft.MvvmLight.Messaging;
using SELROVIA.Modbus.Devices;

namespace VelvaNix.ViewModel
{
    /// <summary>
    /// Any BaseLiveModbusDevice message resets the graph model, whatever the device.
    /// </summary>
    public class LiveModbusGraphViewModel : ListeningGraphViewModel
    {
        public LiveModbusGraphViewModel()
            : base("InitModbusLiveSelectedValuesGraph", "UpdateModbusLiveSelectedValuesGraph")
        {
            MessengerInstance.Register<BaseLiveModbusDevice>(this, (dev) =>
            {
                ResetModel();
            });
        }
    }
}
