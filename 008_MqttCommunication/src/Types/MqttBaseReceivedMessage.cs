/*
 * Holds one decoded message: a device timestamp "D", a starting register "R", a list of register
 * values "data" and the local time the object was built. IdValues pairs the registers with
 * addresses counted from StartRegister, and builds a new pairing on each access. The copy
 * constructor also records how long passed since a previous message.
 */
using MqttCommunication.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Value = System.UInt32;

namespace MqttCommunication.Types
{
    public class MqttBaseReceivedMessage<T>
    {
        public MqttBaseReceivedMessage()
        {
            // Set here so a deserialised message carries its local arrival time; the JSON has no
            // field for it.
            CurrentTime = DateTime.Now;
        }

        public MqttBaseReceivedMessage(MqttBaseReceivedMessage<T> receivedMessage, MqttBaseReceivedMessage<T> previousReceivedMessage = null)
        {
            Init(receivedMessage, previousReceivedMessage);
        }

        protected void Init(MqttBaseReceivedMessage<T> receivedMessage, MqttBaseReceivedMessage<T> previousReceivedMessage)
        {
            TimeStamp = receivedMessage.TimeStamp;
            StartRegister = receivedMessage.StartRegister;
            Registers = receivedMessage.Registers;
            CurrentTime = receivedMessage.CurrentTime;
            // The previous message counts only when it is a message of uint (aliased as Value);
            // for any other T the cast gives null and CurrentSpan stays zero.
            MqttBaseReceivedMessage<Value> previousMessage = previousReceivedMessage as MqttBaseReceivedMessage<Value>;
            CurrentSpan = (previousMessage != null) ? CurrentTime.Subtract(previousMessage.CurrentTime) : TimeSpan.Zero;
        }

        [JsonProperty("D")]
        public DateTime TimeStamp { get; set; }
        [JsonProperty("R")]
        public int StartRegister { get; set; }

        [JsonProperty("data")]
        public List<T> Registers { get; set; }

        [JsonIgnore]
        public IdValue<T> IdValues => new IdValue<T>(Registers, StartRegister);

        [JsonIgnore]
        public DateTime CurrentTime { get; set; }

        [JsonIgnore]
        public TimeSpan CurrentSpan { get; set; }

        /// <summary>
        /// Registers must be set, since the values are joined with spaces after the local and
        /// device times.
        /// </summary>
        public override string ToString()
        {

            var dataString = string.Join(" ", Registers.Select(s => s.ToString()));
            return $"{CurrentTime:G}: D:{TimeStamp:G}, R:{StartRegister}, Data:{dataString}";
        }
    }
}
