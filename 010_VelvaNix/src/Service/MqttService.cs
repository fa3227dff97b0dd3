/*
 * Reads MQTT connection records from the repository on a background thread and wraps each one in a
 * LiveMqttDevice. It then either replaces a device collection with them or merges additions and
 * removals into it on the UI dispatcher. A failed load shows a warning box and yields null, so the
 * collection and the callback are left untouched.
 */
using CommandCommunication.Interface;
using MqttCommunication.Devices;
using GalaSoft.MvvmLight.Threading;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Windows.Forms;
using System.Linq;
using System.Threading.Tasks;
using VelvaNix.Database;

namespace VelvaNix.Service
{
    public static class MqttService
    {
        /// <summary>
        /// Replaces the whole collection instance; the callback runs only when the load returned a
        /// list.
        /// </summary>
        public static async Task LoadDevices(IMRUDeviceCollection deviceCollection, Action onDevicesChanged)
        {
            var orderedDevices = await LoadMqttDevicesFromDataBaseAsync();
            if (orderedDevices == null)
                return;

            deviceCollection.Devices = new ObservableCollection<IMRUDeviceModel>(orderedDevices);

            onDevicesChanged?.Invoke();
        }

        private static Task<List<IMRUDeviceModel>> LoadMqttDevicesFromDataBaseAsync()
        {
            // Errors are caught inside the task, so callers get null rather than a faulted task.
            return Task.Run(() =>
            {
                try
                {
                    var connections = RepositoryAccess.Repo.GetAllObjects<MqttCommunication.MqttConnectionControlModel>(true);
                    var devices = connections.Select(con => {
                        con.Repo = RepositoryAccess.Repo;
                        return new LiveMqttDevice(con, RepositoryAccess.Repo);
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
        /// Keeps the existing collection instance and only adds or removes entries, so UI bindings
        /// stay attached.
        /// </summary>
        internal static async Task ReloadDevices(IMRUDeviceCollection deviceCollection, Action onDevicesChanged)
        {
            var loadedOrderedDevices = await LoadMqttDevicesFromDataBaseAsync();
            if (loadedOrderedDevices == null)
                return;
            var existingDevices = deviceCollection.Devices;

            // Lazy query; it is enumerated on the dispatcher and snapshotted with ToList before
            // any Remove changes the collection it reads.
            var removeDevices = existingDevices.Except(loadedOrderedDevices);
            await DispatcherHelper.RunAsync(() =>
            {
                if (removeDevices.Count() > 0)
                {
                    foreach (var d in removeDevices.ToList())
                    {
                        deviceCollection.Devices.Remove(d);
                    }
                }
            });

            // Evaluated after the removals, using the devices' equality comparison to find entries
            // not yet present.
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

            onDevicesChanged?.Invoke();
        }
    }
}
