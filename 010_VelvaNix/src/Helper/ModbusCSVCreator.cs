using CommandCommunication.Interface;
using VelvaNix.Extension;
using VelvaNix.Model;
using System.Collections.Generic;
using System.Linq;

namespace VelvaNix.Helper
{
    /// <summary>
    /// CSV export of a saved Modbus or MQTT measurement: date and time, then one column per value.
    /// A Modbus logger has no site, program or fuel, so those columns of the DADEX export are left out.
    /// </summary>
    public class ModbusCSVCreator : BaseCSVCreator
    {
        public ModbusCSVCreator(IMeasurementContainer measurement)
        {
            _commaSeparator = AppSettingsModel.Instance.CommaSeparator.ToCommaSeparator();
            Measurement = measurement;
        }

        IMeasurementContainer Measurement { get; set; }

        protected override void AddHeader()
        {
            base.AddHeader();

            AddDateToHeader();
            AddMeasureValuesToHeader();
            AddLineListToString();
        }

        protected override void AddData()
        {
            foreach (var list in _dateTextList)
            {
                if (list.Count < 1)
                    continue;

                AddDateAndTime(list.First().Date);
                AddValuesFrom(list);
                AddLineListToString();
            }
        }

        protected override void MakeMeasureValues()
        {
            _measureValues = _selectedValues ? Measurement.SelectedControl.TableValues.Collection.ToList() : new List<IMeasureValue>(Measurement.AllValues);
        }
    }
}
