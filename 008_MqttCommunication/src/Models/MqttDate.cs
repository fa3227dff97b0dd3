using ClientModels.Models.Measurement;
using DatabaseClasses;

namespace MqttCommunication.Models
{
    public class MqttDate : MeasurementDate
    {
        public MqttDate(IBlobRepository repo) : base(repo)
        {
        }

        /// <summary>
        /// Type 400 tags the date records of MQTT measurements in blob storage (the device blob is
        /// 403; DADEx dates use 1, Cymemex 100, Modbus 200 and 209).
        /// </summary>
        protected override int GetTypeID() => 400;
    }
}
