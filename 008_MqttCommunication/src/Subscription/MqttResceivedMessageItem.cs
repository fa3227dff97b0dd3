/*
 * Applies one received MQTT payload to a collection of live values, and the constructor does all
 * the work. It decodes the JSON payload and picks the device description if the caller has none.
 * Then, for each register, it either updates the matching live value or builds a new one from the
 * device description and adds it. SelectedDevice is set only when a device was picked here, and
 * ValuesChanged only when a value was added rather than updated. A caller can keep the device for
 * later messages and refresh its view when the collection grew.
 */
using SELROVIA.DADEx.Interface;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MqttCommunication.Collections;
using MqttCommunication.Models;
using MqttCommunication.Service;
using MqttCommunication.Types;
using SELROVIA.Modbus.Helper;
using SELROVIA.Modbus.Interfaces;
using SELROVIA.Modbus.Types;
using ValuesJsonParser = SELROVIA.Modbus.Helper.ValuesJsonParser;

namespace MqttCommunication.Subscription
{
    public class MqttResceivedMessageItem
    {
        public Root SelectedDevice { get; private set; }
        public bool ValuesChanged { get; private set; }

        public MqttResceivedMessageItem(Root selectedDevice, LiveMqttValuesCollection liveValues, byte[] payload)
        {

            // Decoding and device detection run before the null check on liveValues, so a bad
            // payload throws even when there is nothing to update.
            MqttBaseReceivedMessage<double> json = DeserializePayload(payload);

            // Passed by ref so the rest of the constructor uses the detected device.
            CheckDevice(ref selectedDevice, json);

            if (liveValues == null)
                return;

            if (selectedDevice != null)
            {
                Root device = selectedDevice;

                // One register after the other: the collection takes no concurrent adds.
                foreach (var val in json.IdValues.AddressValueDictionary)
                {
                    // A key already present as a ValueID is updated in place; any other key goes
                    // through the device description.
                    if (liveValues.Any(v => v.ValueID == val.Key))
                    {
                        UpdateValue(liveValues.FirstOrDefault(v => v.ValueID == val.Key), val.Value, json.TimeStamp);
                    }
                    else
                    {
                        AddValueToLiveValues(liveValues, json, device, val);
                    }
                }

            }
        }

        /// <summary>
        /// Keys the device does not describe are dropped without notice. A new value gets its
        /// reading before it is added, so the collection never receives an empty one.
        /// </summary>
        private void AddValueToLiveValues(LiveMqttValuesCollection liveValues, MqttBaseReceivedMessage<double> json,
            Root device, KeyValuePair<int, double> val)
        {
            Value item =  JsonLookUpHelper.LookUpValue(device, val.Key);
            if (item != null)
            {
                IModbusValue mqttValue = GetMqttValue(item, liveValues);
                UpdateValue(mqttValue, val.Value, json.TimeStamp);
                liveValues.Add(mqttValue);
                ValuesChanged = true;
            }
        }

        /// <summary>
        /// Only float and hex values take a reading; any other IModbusValue is left as it is.
        /// </summary>
        private static void UpdateValue(IModbusValue selectedValue, double value, DateTime timeStamp)
        {
            switch (selectedValue)
            {
                case FloatMqttValue floatValue:
                    floatValue.UpdateValue(value, timeStamp);
                    break;
                case Hex32MqttValue hexValue:
                    hexValue.UpdateValue(value, timeStamp);
                    break;
            }
        }

        /// <summary>
        /// Chooses the class from the description's Type text: "HexModbusValue" gives a hex value
        /// with status texts, any other type a float value with unit and digits. Address, and for
        /// floats Digits, must have a value or the .Value access throws.
        /// </summary>
        private static IModbusValue GetMqttValue(Value item, LiveMqttValuesCollection liveValues)
        {
            IModbusValue newValue;
            if (item.Type == "HexModbusValue")
            {
                newValue = new Hex32MqttValue(item.Address.Value, item.Name,
                    item.Status, liveValues.Repo);
            }
            else
            {
                newValue = new FloatMqttValue(item.Address.Value, item.Name,
                    item.Unit, item.Digits.Value, liveValues.Repo, null);
            }

            return newValue;
        }

        /// <summary>
        /// Register 6 carries the device type. When no device is given and the payload has that
        /// register, its value, truncated to int, selects the device; a value of 12.0 selects
        /// DeviceID 12.
        /// </summary>
        private void CheckDevice(ref Root selectedDevice, MqttBaseReceivedMessage<double> json)
        {
            if (selectedDevice == null &&
                json.IdValues.AddressValueDictionary.TryGetValue(6, out double deviceType))
            {
                Root device = JsonLookUpHelper.SelectDevice((int)deviceType);
                if (device != null)
                    SelectedDevice = selectedDevice = device;
            }
        }

        /// <summary>
        /// Reads the payload as UTF-8 JSON. The date format parses "D" as day/month/four-digit
        /// year, then a 24-hour time, with no leading zeros needed on day, month or hour.
        /// </summary>
        private static MqttBaseReceivedMessage<double> DeserializePayload(byte[] payload)
        {
            using (var textReader = new System.IO.StringReader(Encoding.UTF8.GetString(payload)))
            using (var jsonTextReader = new JsonTextReader(textReader))
            {
                var json = (MqttBaseReceivedMessage<double>)JsonSerializer.CreateDefault(
                    new JsonSerializerSettings()
                    {
                        DateFormatString = "d'/'M'/'yyyy' 'H':'mm':'ss"
                    }).Deserialize(jsonTextReader, typeof(MqttBaseReceivedMessage<double>));
                return json;
            }
        }
    }
}
