/*
 * Lays out measurement values in the PDF table and keeps the device-info header of
 * PdfOtherMeasurementWriter. Items are routed by ValueID. Two IDs get a block with min, max and
 * start-to-end difference, one ID gets a block with min, max and average, and all others use the
 * inherited layout. Both blocks write into the same three consecutive cells (name, unit, value),
 * adding one paragraph per statistic, so one table row shows three stacked lines.
 */
using CommandCommunication.Interface;
using DadexModels.Model;
using MigraDocCore.DocumentObjectModel.Tables;
using SELROVIA.DADEx.Interface;
using VelvaNix.PdfService.Pdf;
using VelvaNix.Properties;
using System;
using System.Linq;

namespace VelvaNix.Service.Pdf.Writer
{
    /// <summary>
    /// Pdf Writer für PA Messungen
    /// </summary>
    public class Pdf4PaTestWriter : PdfOtherMeasurementWriter
    {
        #region Constuctors

        public Pdf4PaTestWriter(MeasurementContainer container, IncludeProperties includeProperties) : base(container, includeProperties)
        {
        }

        #endregion Constuctors

        #region Methods

        /// <summary>
        ///     Add MeasureValue to Row
        /// </summary>
        /// <param name="item"> MeasureValue </param>
        /// <param name="row">  Row </param>
        /// <param name="column"></param>
        protected override void AddMeasureValue(IMeasureValue item, Row row, int column, DateTime firstDate = default, DateTime lastDate = default)
        {
            // The case labels are raw ValueID numbers. A value that needs its own layout needs its
            // own case here; otherwise it gets the inherited layout.
            switch (item.ValueID)
            {
                //DiffTi
                case 60:
                //DiffPi
                case 70:
                    {
                        // The return ends the method so the inherited layout is not written as
                        // well.
                        AddMinMaxDiffMeasureValue(item, row, column);
                        return;
                    }

                //Zug
                case 56:
                    {
                        AddMinMaxAvgMeasureValue(item, row, column);
                        return;
                    }

                default:
                    {
                        // firstDate and lastDate are not passed on, so the base override receives
                        // its default values for them.
                        base.AddMeasureValue(item, row, column);
                        return;
                    }
            }
        }

        /// <summary>
        /// Writes three label/unit/value lines into cells column, column+1 and column+2, so the row
        /// must have at least column+3 cells. Each AddParagraph call stacks below the previous one
        /// in the same cell, giving Min, Max and Diff lines in that order.
        /// </summary>
        protected static void AddMinMaxDiffMeasureValue(IMeasureValue item, Row row, int column)
        {
            row.Cells[column].AddParagraph(item.Name + " " + Resources.Min);
            row.Cells[column + 1].AddParagraph(item.Unit);
            row.Cells[column + 2].AddParagraph(item.GetFormatedValue(item.MinValue));

            row.Cells[column].AddParagraph(item.Name + " " + Resources.Max);
            row.Cells[column + 1].AddParagraph(item.Unit);
            row.Cells[column + 2].AddParagraph(item.GetFormatedValue(item.MaxValue));

            // The Diff label is a fixed text rather than a resource. The value is DiffStartEnd,
            // formatted by the item itself.
            row.Cells[column].AddParagraph(item.Name + " Diff");
            row.Cells[column + 1].AddParagraph(item.Unit);
            row.Cells[column + 2].AddParagraph(item.GetFormatedValue(item.DiffStartEnd));
        }

        /// <summary>
        /// Uses the same three-cell layout as AddMinMaxDiffMeasureValue, with the average on the
        /// third line instead of the start-to-end difference.
        /// </summary>
        protected static void AddMinMaxAvgMeasureValue(IMeasureValue item, Row row, int column)
        {
            row.Cells[column].AddParagraph(item.Name + " " + Resources.Min);
            row.Cells[column + 1].AddParagraph(item.Unit);
            row.Cells[column + 2].AddParagraph(item.GetFormatedValue(item.MinValue));

            row.Cells[column].AddParagraph(item.Name + " " + Resources.Max);
            row.Cells[column + 1].AddParagraph(item.Unit);
            row.Cells[column + 2].AddParagraph(item.GetFormatedValue(item.MaxValue));

            row.Cells[column].AddParagraph(item.Name + " " + Resources.Avg);
            row.Cells[column + 1].AddParagraph(item.Unit);
            row.Cells[column + 2].AddParagraph(item.GetFormatedValue(item.AvgValue));
        }

        #endregion Methods
    }
}
