/*
 * Builds the device and fuel summary at the top of a combustion measurement report, then hands
 * over to the inherited measurement info. It reads the measure control and device info from the
 * container and formats the O2 reference and CO2 maximum as percent strings. Labels and values are
 * written as the left and right cells of one fresh two-column block.
 */
using DadexModels.Model;
using DadexModels.Model.Commands;
using MigraDocCore.DocumentObjectModel;
using SELROVIA.DADEx.Types;
using VelvaNix.PdfService.Pdf;
using VelvaNix.Properties;
using System;
using System.Collections.Generic;

namespace VelvaNix.Service.Pdf.Writer
{
    /// <summary>
    /// Pdf Writer für Brennwert Messungen
    /// </summary>
    /// <remarks>
    /// Einstellungen aus der Messung können vorab ausgewertet werden,
    /// um sie in die Kontrollzeile im Header zu schreiben 
    /// </remarks>
    /// <inheritdoc/>
    public class PdfCombustionMeasurementWriter : PdfMeasurementWriter
    {
        #region Constructors

        public PdfCombustionMeasurementWriter(MeasurementContainer container, IncludeProperties includeProperties) : base(container, includeProperties)
        {
        }
        #endregion Constructors


        #region Header


        ///<inheritdoc/>
        protected override void AddMeasurementInfo()
        {
            MeasurementContainer container = (MeasurementContainer) Container;
            MeasureControl measureControl = container.MeasureControl;
            DeviceInfo32 info = container.DeviceInfo.DeviceInfo;

            // O2Ref is shown as the device delivers it, with a percent sign appended.
            string sO2RefFromSELROVIADevice = measureControl.MeasureInfoFromDevice.O2Ref + " %";
            string sCO2MaxFromSELROVIADevice = "-- %";
            
            // CO2max is parsed from text using the current culture and divided by 10, so 120 is
            // shown as 12 %. A missing fuel or unparsable text leaves the -- % placeholder.
            if (Double.TryParse(measureControl.Fuel?.CO2max, out double CO2MaxFromSELROVIADevice))
            {
                sCO2MaxFromSELROVIADevice = $"{CO2MaxFromSELROVIADevice / 10} %";
            }

            // Forces a new table so these lines do not continue a block left open by an earlier
            // writer.
            Add1ColsBlock(true);

            AddTo1ColsBlock(new List<string>()
            {
                Resources.DeviceType + ":",
                Resources.SerialNumber + ":",
                Resources.FirmwareVersion + ":",
                Resources.Fuel + ":",
                Resources.O2Ref.Replace("(%)", "").Trim() + ":",
                Resources.CO2max.Replace("(%)", "").Trim() + ":",
            });
            // The values must follow the same order as the labels above. Because empty entries are
            // skipped, an empty value moves the following ones up against the labels.
            AddTo1ColsBlock(new List<string>()
            {
                info.UnitType.ToString(),
                info.MIN.Serial,
                info.Softwareversion.ToString(),
                measureControl.FuelName,
                sO2RefFromSELROVIADevice,
                sCO2MaxFromSELROVIADevice,
            });

            // das wird in base geschrieben!
            base.AddMeasurementInfo();
        }

        #endregion Header

    }
}
