/*
 * Shows the graph for a saved Modbus device. Each BaseSavedModbusDevice message on the given token
 * resets the plot model and, for a non-null device, asks it to build its selected values; fixed
 * init and update tokens go to the base.
 */
using GalaSoft.MvvmLight.Command;
using SELROVIA.Modbus.Devices;

namespace VelvaNix.ViewModel
{
    public class SavedModbusGraphViewModel : ListeningGraphViewModel
    {
        public SavedModbusGraphViewModel(string messageToken)
            : base("InitModbusSavedSelectedValuesGraph", "UpdateModbusSavedSelectedValuesGraph")
        {

            // Must be set before Register, which reads it; a later change does not re-register.
            MessageToken = messageToken;
            MessengerInstance.Register<BaseSavedModbusDevice>(this, MessageToken, (device) =>
             {
                 ResetModel();

                 if (device != null)
                 {
                     device.MakeSelectedValues();
                 }
             });
        }




        public string MessageToken { get; set; }


        protected override bool UseMaxTimeInterval => false;
    }
}
