/*
 * Follows the live device: each LiveModbusDevice message replaces ConnectionModel, or sets it to
 * null when the device is null.
 */
using GalaSoft.MvvmLight.Command;


using GalaSoft.MvvmLight.Messaging;
using SELROVIA.Modbus;

namespace VelvaNix.ViewModel
{
  public class SelectedModbusSettingsViewModel : ModbusSettingsViewModel
  {
    #region Constructor

    public SelectedModbusSettingsViewModel()
    {
      MessengerInstance.Register<LiveModbusDevice>(this, (device) =>
      {
          ConnectionModel = device?.ConnectionModel;
      });
    }

    #endregion
  }
}
