using GalaSoft.MvvmLight.Messaging;
using SELROVIA.Modbus;

namespace VelvaNix.ViewModel
{
    /// <summary>
    /// Any LiveModbusDevice message resets the graph model, whatever the device.
    /// </summary>
    public class LiveModbusGraphViewModel : ListeningGraphViewModel
    {
        public LiveModbusGraphViewModel()
            : base("InitModbusLiveSelectedValuesGraph", "UpdateModbusLiveSelectedValuesGraph")
        {
            MessengerInstance.Register<LiveModbusDevice>(this, (dev) =>
            {
                ResetModel();
            });
        }
    }
}
