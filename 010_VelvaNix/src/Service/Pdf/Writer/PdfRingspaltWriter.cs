/*
 * Replaces the standard value table with two small two-column tables of fixed readings: humidity
 * and temperature in the first, air pressure and oxygen concentration in the second. Each value is
 * looked up by its ValueID, and a value not present in the container is skipped, so a table may
 * end up with fewer rows. A line comes before each table and another after the last one. The other
 * report parts are inherited from the base writer.
 */
using System.Linq;
using SELROVIA.DADEx;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using SELROVIA.DADEx.Interface;
using CommandCommunication.Interface;
using VelvaNix.Model;
using VelvaNix.PdfService.Pdf;
using MeasurementContainer = DadexModels.Model.MeasurementContainer;


namespace VelvaNix.Service.Pdf.Writer
{
    public class PdfRingspaltWriter : PdfOtherMeasurementWriter
    {
        public PdfRingspaltWriter(MeasurementContainer container, IncludeProperties includeProperties) : base(container, includeProperties)
        {
            
        }
        private void MakeTable()
        {
            var p = AddLine();
            p.Format.SpaceAfter = "0.35cm";
            Table = Section.AddTable();
            Table.Borders.Bottom.Width = 0;
            Table.Borders.Top.Width = 0;
            Table.Borders.Left.Width = 0;
            Table.Borders.Right.Width = 0;
            // Negating −1 cm gives a left indent of 1 cm.
            Table.Rows.LeftIndent = -Unit.FromCentimeter(-1);

            // Two 7 cm columns: the name with its italic unit on the left and the bold value
            // aligned right.
            var column = Table.AddColumn(Unit.FromCentimeter(7));
            column.Format.Alignment = ParagraphAlignment.Left;
            column = Table.AddColumn(Unit.FromCentimeter(7));
            column.Format.Alignment = ParagraphAlignment.Right;
        }

        private void AddMeasureValue(IMeasureValue item)
        {
            // A value missing from the container adds no row.
            if (item == null) return;
            var row = Table.AddRow();
            row.TopPadding = 5;
            row.BottomPadding = 5;
            row.Cells[0].VerticalAlignment = VerticalAlignment.Center;
            row.Cells[1].VerticalAlignment = VerticalAlignment.Center;
            var para = row.Cells[0].AddParagraph(((ISelection)item).Name);
            para.AddFormattedText($" {((ISelection)item).Unit}", TextFormat.Italic);
            para = row.Cells[1].AddParagraph();
            // Shows the newest reading, or NaN when the list is empty.
            var val = item.GetValueList.Count > 0 ? item.GetValueList.Last().Value : double.NaN;
            para.AddFormattedText(item.GetFormatedValue(val), TextFormat.Bold);
        }

        protected override void AddTable()
        {
            // MakeTable replaces Table, so each pair of values goes into the table created just
            // before it.
            MakeTable();
            var val = Container.AllValues.FirstOrDefault(m => m.ValueID == (int)ValueList.HumidityF);
            AddMeasureValue(val);
            val = Container.AllValues.FirstOrDefault(m => m.ValueID == (int)ValueList.TemperatureF);
            AddMeasureValue(val);
            MakeTable();
            val = Container.AllValues.FirstOrDefault(m => m.ValueID == (int)ValueList.AirpressureF);
            AddMeasureValue(val);
            val = Container.AllValues.FirstOrDefault(m => m.ValueID == (int)ValueList.ConcentrationO2);
            AddMeasureValue(val);
            AddLine();
        }
    }
}
