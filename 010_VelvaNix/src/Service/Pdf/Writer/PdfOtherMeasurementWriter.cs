/*
 * Writes device type, serial number and firmware version as a two-column block of labels and
 * values, then continues with the inherited measurement info.
 */
using DadexModels.Model;
using SELROVIA.DADEx.Types;
using VelvaNix.PdfService.Pdf;
using VelvaNix.Properties;
using System.Collections.Generic;

namespace VelvaNix.Service.Pdf.Writer
{
    public class PdfOtherMeasurementWriter : PdfMeasurementWriter
    {
        #region Constructors

        public PdfOtherMeasurementWriter(MeasurementContainer container, IncludeProperties includeProperties) : base(container, includeProperties)
        {
        }

        #region Functions

        #region Build Pdf Part

        /// <inheritdoc/>
        protected override void AddMeasurementInfo()
        {
            MeasurementContainer container = (MeasurementContainer)Container;
            DeviceInfo32 info = container.DeviceInfo.DeviceInfo;

            // A fresh table keeps this block separate from any block still open from another
            // writer.
            Add1ColsBlock(true);

            AddTo1ColsBlock(new List<string>()
            {
                Resources.DeviceType + ":",
                Resources.SerialNumber + ":",
                Resources.FirmwareVersion + ":"
            });
            // The value order must match the label list. The first call fills the left cell and
            // this second call fills the right cell of the same row, which closes the block.
            AddTo1ColsBlock(new List<string>()
            {
                info.UnitType.ToString(),
                info.MIN.Serial,
                info.Softwareversion.ToString()
            });

            // Runs after the block so the inherited content follows it in the section.
            base.AddMeasurementInfo();
        }

        #endregion Build Pdf Part

        #endregion Functions

        #endregion Constructors
    }
}
