/*
 * Builds a second Root copied from the parsed device and narrows its live values to the registers
 * an MQTT value collection covers; IsReady reports whether any live values remain after that
 * narrowing.
 */
using MqttCommunication.Collections;
using DatabaseClasses;
using SELROVIA.Modbus.Helper;
using SELROVIA.Modbus.Interfaces;
using SELROVIA.Modbus.Types;
using System.Collections.Generic;
using System.Linq;

namespace MqttCommunication.Helper
{
    public class SavedDeviceCreator : DeviceJsonParser
    {
        public Root MqttDevice { get; private set; }
        public bool IsReady => MqttDevice.LiveValues != null && MqttDevice.LiveValues.Any();

        public SavedDeviceCreator(Root device, IBlobRepository repo) : base(device, repo)
        {
            MqttDevice = new Root();
            MqttDevice.Copy(Device);
        }

        public void RefreshDevice(LiveMqttValuesCollection collection)
        {
            List<int> addresses = collection.Select(item => item.StartAddress).ToList();
            // Keeps only live values whose Address equals some item's StartAddress; an empty
            // collection therefore passes an empty list to SetLiveValues.
            MqttDevice.SetLiveValues(Device.LiveValues.Where(lv => addresses.Contains(lv.Address.Value)).ToList());
        }
    }
}
