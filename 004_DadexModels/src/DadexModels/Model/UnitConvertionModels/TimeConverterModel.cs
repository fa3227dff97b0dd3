/*
 * Shows a duration given in seconds as clock text, and sets the unit label to match the format
 * used. Digit counts and min/max display do not apply.
 */
using System;
using ClientModels.Interfaces;
using ClientModels.Models;
using CommandCommunication.Model;
using SELROVIA.DADEx.Types;
using SELROVIA.DADEx.XmlResources;
using Tools.Helper;

namespace DadexModels.Model.UnitConvertionModels
{
    public class TimeConverterModel : MeasurementValueModel
    {
        public TimeConverterModel(IClientRepository repo, MeasurementID32 measurementID, XmlResourceLoader<UnitData> unitLoader,
            XmlResourceLoader<MeasureData> measureLoader) : base(repo, measurementID, unitLoader, measureLoader)
        {
        }

        public override string GetFormatedValue(double value, uint digits) => GetFormatedValue(value);

        /// <summary>
        /// NaN shows as "---". Otherwise, 3725 seconds has an hours part of 1 and formats as
        /// "01:02:05" with Unit "hh:mm:ss". 125 seconds formats as "02:05" with Unit "mm:ss".
        /// </summary>
        public override string GetFormatedValue(double value)
        {
            if (double.IsNaN(value))
            {
                return "---";
            }

            var ts = TimeSpan.FromSeconds(value);
            var format = GetFormat(ts);
            Unit = format.Replace("'", "");
            return ts.ToString(format);
        }

        private static string GetFormat(TimeSpan ds) => ds.Hours > 0
            ? "hh':'mm':'ss"
            : "mm':'ss";

        public override bool IsMinMaxAvailable => false;

        /// <summary>
        /// Sets a fixed label without calling the base. GetFormatedValue replaces it on each
        /// formatted value.
        /// </summary>
        public override bool UpdateUnit(XmlResourceLoader<UnitData> unitLoader, SettingsModel settingsModel)
        {
            Unit = "hh:mm:ss";
            return true;
        }
    }
}
