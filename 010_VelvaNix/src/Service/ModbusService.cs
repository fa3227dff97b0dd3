/*
 * Reads Modbus connection records from the repository on a background thread and wraps each one in
 * a LiveModbusDevice. It then either replaces a device collection with them or merges them into
 * the existing one on the UI dispatcher. OrderModbusDevicesIntoBus rewrites a device list so that
 * devices sharing a TCP IP address, and then devices sharing a serial COM port, are replaced by
 * one LiveModbusBus each. A failed load shows a warning box and yields null, and callers treat
 * null as "leave the collection and callback untouched".
 */
using CommandCommunication.Interface;
using SELROVIA.Modbus.Communication;
using SELROVIA.Modbus.Devices;
using SELROVIA.Modbus.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Threading;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using VelvaNix.Database;

namespace VelvaNix.Service
{
    public static class ModbusService
    {
        /// <summary>
        /// Swaps in a brand-new ObservableCollection, so anything bound to the old instance must
        /// rebind; the callback runs only when the load succeeded.
        /// </summary>
        public static async void LoadDevices(IMRUDeviceCollection deviceCollection, Action onDevicesChanged)
        {
            var orderedDevices = await LoadModbusDevicesFromDataBaseAsync();
            if (orderedDevices == null)
            {
                return;
            }

            deviceCollection.Devices = new ObservableCollection<IMRUDeviceModel>(orderedDevices);

            onDevicesChanged?.Invoke();
        }

        public static Task<List<IMRUDeviceModel>> LoadModbusDevicesFromDataBaseAsync()
        {
            // The exception is caught inside the task, so the task completes with null instead of
            // faulting, and awaiting callers never see the exception.
            return Task.Run(() =>
            {
                try
                {
                    var connections = RepositoryAccess.Repo.GetAllObjects<ModbusConnectionModel>(true);
                    var devices = connections.Select(con => {
                        // Each connection model gets the shared repository assigned before its
                        // device is built from it.
                        con.Repo = RepositoryAccess.Repo;
                        return new LiveModbusDevice(con, ModbusMasterCreator.Instance, RepositoryAccess.Repo, false);
                    }).Cast<IMRUDeviceModel>().ToList();
                    return devices;
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message, "VelvaNix", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }

                return null;
            });
        }

        /// <summary>
        /// Mutates the passed list in place and also returns it; TCP buses are formed first, then
        /// serial buses.
        /// </summary>
        public static async Task<List<IMRUDeviceModel>> OrderModbusDevicesIntoBus(List<IMRUDeviceModel> devices)
        {
            await SetBusses(devices);

            // Collects port names that appear on more than one LiveModbusDevice of any connection
            // type, e.g. ports COM3, COM3, COM5 give [COM3].
            var multiplePorts = devices
                .Where(dev => dev is LiveModbusDevice)
                .Select(dev => (dev as LiveModbusDevice).ConnectionModel.ComPort)
                .Where(p => !string.IsNullOrEmpty(p))
                .Select(x => x)
                .GroupBy(g => g)
                .Where(g => g.Count() > 1)
                .Select(y => y.Key)
                .ToList();

            foreach (var comport in multiplePorts)
            {
                // Only serial devices are grouped, so a port shared by one serial and one TCP
                // device yields a single entry here.
                var busComportDevices = devices.Where(dev =>
                    dev is LiveModbusDevice d &&
                    d.ConnectionModel.ComPort == comport &&
                    d.ConnectionModel.ConnectionType == EModbusConnection.Serial)
                    .ToList();

                // The count check drops the case above, so a bus needs at least two serial devices
                // on the same port.
                if (busComportDevices?.Count > 1)
                {
                    // The bus takes the first member's connection model as its own connection
                    // settings.
                    var modbusBus = new LiveModbusBus((busComportDevices.FirstOrDefault() as BaseLiveModbusDevice).ConnectionModel, ModbusMasterCreator.Instance, RepositoryAccess.Repo);
                    await modbusBus.SetBusDevices(busComportDevices);
                    foreach (var d in busComportDevices)
                    {
                        // Members are removed and the bus is appended, so each bus ends up at the
                        // end of the list, not where its members were.
                        devices.Remove(d);
                    }
                    devices.Add(modbusBus);
                }
            }

            return devices;

        }

        private static async Task SetBusses(List<IMRUDeviceModel> devices)
        {
            // Same grouping as the COM port case but keyed on IP address; e.g. two devices on one
            // address produce one key.
            var multipleIpAddresses = devices
                .Where(dev => dev is LiveModbusDevice)
                .Select(dev => (dev as LiveModbusDevice).ConnectionModel.IPAddress)
                .Where(p => !string.IsNullOrEmpty(p))
                .Select(x => x)
                .GroupBy(g => g)
                .Where(g => g.Count() > 1)
                .Select(y => y.Key)
                .ToList();

            foreach (var ipAddress in multipleIpAddresses)
            {
                // Only TCP devices are grouped here, so serial devices with a stored IP address
                // stay single.
                var busIpDevices = devices.Where(dev =>
                    dev is LiveModbusDevice d && 
                    d.ConnectionModel.IPAddress == ipAddress &&
                    d.ConnectionModel.ConnectionType == EModbusConnection.TCP)
                    .ToList();

                if (busIpDevices?.Count > 1)
                {
                    var modbusBus = new LiveModbusBus((busIpDevices.FirstOrDefault() as BaseLiveModbusDevice).ConnectionModel, ModbusMasterCreator.Instance, RepositoryAccess.Repo);
                    await modbusBus.SetBusDevices(busIpDevices);
                    foreach (var d in busIpDevices)
                    {
                        devices.Remove(d);
                    }
                    devices.Add(modbusBus);
                }
            }

        }

        /// <summary>
        /// Merges a fresh load into the existing collection instead of replacing it, so bindings to
        /// the collection instance survive.
        /// </summary>
        public static async Task ReloadDevices(IMRUDeviceCollection deviceCollection, Action onDevicesChanged)
        {
            var loadedOrderedDevices = await LoadModbusDevicesFromDataBaseAsync();
            if (loadedOrderedDevices == null)
            {
                return;
            }
            var existingDevices = deviceCollection.Devices;

            // Except is lazy and relies on the devices' equality comparison; it is only evaluated
            // inside the dispatcher call.
            var removeDevices = existingDevices.Except(loadedOrderedDevices);
            await DispatcherHelper.RunAsync(() =>
            {
                if (removeDevices.Count() > 0)
                {
                    // ToList snapshots the removals first, because the query enumerates the same
                    // collection that Remove changes.
                    foreach (var d in removeDevices.ToList())
                    {
                        deviceCollection.Devices.Remove(d);
                    }
                }
            });

            // Evaluated after the removals, so it compares against the already trimmed collection.
            var addDevices = loadedOrderedDevices.Except(existingDevices);
            await DispatcherHelper.RunAsync(() =>
            {
                if (addDevices != null)
                {
                    foreach (var d in addDevices.ToList())
                    {
                        deviceCollection.Devices.Add(d);
                    }
                }
            });

            // Runs only after both dispatcher updates have finished.
            onDevicesChanged?.Invoke();
        }

    }
}
