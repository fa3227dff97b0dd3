using SELROVIA.Modbus.Models;
using VelvaNix.Database;

namespace VelvaNix.ViewModel.Modbus
{
    public class NewModbusSettingsViewModel : ModbusSettingsViewModel
    {
        public NewModbusSettingsViewModel()
        {
            // Each opening of the new-connection window starts from an empty connection.
            MessengerInstance.Register<object>(this, ViewModelLocator.ShowWindowNewModbusConnection, obj =>
            {
                ConnectionCreator = new ModbusConnectionCreatorModel(RepositoryAccess.Repo);
            });
        }
    }
}
