/*
 * CSV export for a saved measurement, filling in the BaseCSVCreator steps. MakeMeasureValues
 * gathers either the selected table values or all values, plus the site, program, fuel, CO2max and
 * O2Ref strings. AddHeader and AddData then write columns in the same order: site, date and time,
 * program and fuel, CO2max and O2Ref when both are set, then the measured values.
 */
using ClientModels.Models;
using CommandCommunication.Interface;
using CommandCommunication.Model;
using DadexModels.Model;
using DadexModels.Model.Commands;
using VelvaNix.Extension;
using VelvaNix.Service.Pdf.Creator;
using VelvaNix.Model;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using SELROVIA.DADEx.Interface;

namespace VelvaNix.Helper
{
    public class DadexCSVCreator : BaseCSVCreator
    {
        public DadexCSVCreator(SavedMeasurementContainer measurement)
        {
            // Replaces the base default with the separator from the app settings.
            _commaSeparator = AppSettingsModel.Instance.CommaSeparator.ToCommaSeparator();
            Measurement = measurement;
            // The TRGI layout is used whenever the selected control has any TR type other than
            // None.
            _isTRGI = Measurement.SelectedControl.IsTrType != CommandCommunication.SelectedControl.TrType.None;
        }

        MeasurementContainer Measurement { get; set; }

        protected override void AddHeader()
        {
            base.AddHeader();

            AddAnlageToHeader();
            AddDateToHeader();
            AddProgramAndFuelToHeader();
            AddCO2maxAndO2RefToHeader();
            AddMeasureValuesToHeader();
            AddLineListToString();
        }

        protected void AddCO2maxAndO2Ref()
        {
            if (!string.IsNullOrEmpty(_co2maxValue) && !string.IsNullOrEmpty(_o2RefValue))
            {
                _lineList.Add(_co2maxValue);
                _lineList.Add(_o2RefValue);
            }
        }

        protected override void AddData()
        {
            foreach (var list in _dateTextList)
            {
                // Rows without cells are skipped, and each remaining row is dated by its first
                // cell.
                if (list.Count < 1)
                    continue;

                AddAnlagenInfo();
                AddDateAndTime(list.First().Date);
                AddProgramAndFuelInfo();
                AddCO2maxAndO2Ref();
                AddValuesFrom(list);
                AddLineListToString();
            }
        }

        /// <summary>
        /// Without a site, both site columns are written as empty strings.
        /// </summary>
        private void MakeAnlagenInfo()
        {
            SiteModel site = BasePdfCreator.GetSiteForMeasurement(Measurement);
            if (site != null)
            {
                _anlagenNr = site.SiteNo;
                _anlagen2Z = site.SiteName;
            }
            else
            {
                _anlagenNr = "";
                _anlagen2Z = "";
            }
        }

        private void MakeProgramAndFuelInfo()
        {
            _program = ((MessInfoModel)Measurement.MeasureControl).MeasureProgramName;
            _fuelName = ((MessInfoModel)Measurement.MeasureControl).FuelName;
        }

        protected override void MakeMeasureValues()
        {
            _measureValues = _selectedValues ? Measurement.SelectedControl.TableValues.Collection.ToList() : new List<IMeasureValue>(Measurement.MeasureValues.Collection);

            MakeAnlagenInfo();

            MakeProgramAndFuelInfo();

            // CO2max is the fuel's value divided by 10, so "120" gives "12". Without a fuel the
            // placeholder "--,-" is used, which becomes "--.-" with a "," separator. If the fuel's
            // value does not parse, the field keeps its earlier value, null on a new creator, and
            // the CO2max and O2Ref columns are left out.
            if (((MessInfoModel)Measurement.MeasureControl).Fuel != null)
            {
                if (double.TryParse(((MessInfoModel)Measurement.MeasureControl).Fuel.CO2max, out double r))
                {
                    _co2maxValue = DateText.CheckNumberText(string.Format("{0}", r / 10), _commaSeparator);
                }
            }
            else
            {
                _co2maxValue = DateText.CheckNumberText("--,-", _commaSeparator);
            }

            // Formatted with the current culture.
            _o2RefValue = string.Format("{0}", (Measurement.MeasureControl as MessInfoModel).MeasureInfoFromDevice.O2Ref);
        }
    }
}
