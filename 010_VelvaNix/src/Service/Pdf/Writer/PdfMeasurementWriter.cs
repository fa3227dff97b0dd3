/*
 * Builds the measurement part of a PDF report: a header with the measurement date, an optional
 * block with averaging info, a two-column table of measured values, an optional comment and an
 * optional graph image. AddContentToDocument fixes this order, and each step writes into the
 * Section of the document held by the base class. The shared field _graphHeight carries state
 * between steps: FillTable and AddComment shrink it as content grows, and AddGraph then draws the
 * graph at that height. Subclasses override AddMeasurementInfo, AddTable, FillTable or
 * AddMeasureValue to change single parts while keeping this order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using ClientModels.Models;
using ClientModels.Models.Measurement;
using CommandCommunication.Interface;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.Rendering;
using VelvaNix.Extension;
using VelvaNix.Model;
using VelvaNix.Properties;
using VelvaNix.ViewModel;
using SELROVIA.DADEx;
using SELROVIA.DADEx.Interface;
using IMeasurementDateContainer = ClientModels.Interfaces.IMeasurementDateContainer;

namespace VelvaNix.Service.Pdf.Writer
{
    [Guid("7384A646-1945-4967-B6EC-C07D407BE57F")]
    public abstract class PdfMeasurementWriter : PdfBaseWriter
    {
        /// <summary>
        /// Measurement source read by every step; GetTitle and several casts expect it to also be
        /// an IMeasurementDateContainer unless it is a Modbus or MQTT device.
        /// </summary>
        protected IMeasurementContainer Container;
        private PdfService.Pdf.IncludeProperties _includeProperties;
        /// <summary>
        /// Pixel height passed to the graph writer; starts at 400 and is lowered by
        /// SetNewGraphHeight as the table and comment take up page space.
        /// </summary>
        protected int _graphHeight = 400;

        protected PdfMeasurementWriter(IMeasurementContainer container, PdfService.Pdf.IncludeProperties includeProperties)
        {
            Container = container;
            _includeProperties = includeProperties;
        }

        public override Document AddContentToDocument(Document document)
        {
            // Stored first because the Add* helpers write through PdfDocument and Section, which
            // depend on it.
            PdfDocument = document;

            AddMeasurementHeader();
            AddMeasurementInfo();
            // AddTable runs before AddComment, so the graph height has already been reduced by the
            // table rows when AddComment checks whether it is below 400.
            AddTable();
            if (_includeProperties.IncludeComment)
            {
                AddComment();
            }

            if (_includeProperties.IncludeGraph)
            {
                if (_includeProperties.RotateGraph)
                {
                    // A rotated graph is drawn at the full 400 again, discarding any reduction
                    // made by the table or comment, and the field keeps that value.
                    AddGraph(_graphHeight = 400, true);
                }
                else
                    AddGraph(_graphHeight, false);
            }

            return PdfDocument;
        }

        private void AddComment()
        {
            var mc = new MeasurementComment(((IMeasurementDateContainer)Container).MeasurementDate);
            // Nothing is added, and the graph height is left alone, when the comment text is
            // empty.
            if (mc.Text.Length > 0)
            {
                var p1 = Section.AddParagraph();
                p1.AddText(Resources.Comment);
                p1.Format.Borders.Top.Width = 0;
                p1.Format.Borders.Left.Width = 0;
                p1.Format.Borders.Right.Width = 0;
                // Only the bottom border is drawn, so the heading appears underlined.
                p1.Format.Borders.Bottom.Width = 0.5;
                p1.Format.SpaceBefore = Unit.FromCentimeter(0.8);
                p1.Format.SpaceAfter = "0.2cm";
                p1 = Section.AddParagraph();
                p1.Format.SpaceAfter = "0.5cm";
                p1.AddText(mc.Text);
                p1.AddLineBreak();
                // resize is false, so the 70 is subtracted only if the table already lowered the
                // height below 400; e.g. 350 becomes 280.
                SetNewGraphHeight(false, 70);
            }
        }

        protected virtual void AddMeasurementInfo()
        {
            // Without UseAvgValues no info block is written here.
            if (_includeProperties.UseAvgValues)
            {
                TimeSpan avgTime;
                avgTime = SettingsModel.GetInstance(VelvaNix.Database.RepositoryAccess.Repo).AvgTime;
                List<string> texts;
                List<string> values;

                if (_includeProperties.UseMarkedAvgValues)
                {
                    // With marked averages the averaging time is the span of the selected graph
                    // range instead of the configured AvgTime; e.g. 10:00:00 to 10:15:30 gives
                    // 00:15:30.
                    GetFirstLastDate(out var firstdate, out var lastdate);
                    avgTime = lastdate - firstdate;

                    texts = new List<string>
                    {
                        Resources.MeasuringInterval + ":", Resources.AveragingTime + ":",
                        Resources.From__time_.FirstCharToUpper() + ":", Resources.To.FirstCharToUpper() + ":"
                    };
                    values = new List<string>
                    {
                        $"{AppSettingsModel.Instance.LogInterval}",
                        $"{avgTime:hh\\:mm\\:ss}",
                        $"{firstdate}",
                        $"{lastdate}"
                    };
                }
                else
                {
                    texts = new List<string> {Resources.MeasuringInterval + ":", Resources.AveragingTime + ":"};
                    values = new List<string>
                    {
                        $"{AppSettingsModel.Instance.LogInterval}",
                        $"{avgTime:hh\\:mm\\:ss}"
                    };
                }

                // Labels are passed first and their values second, in matching order, so both
                // lists must stay the same length.
                Add1ColsBlock(true);
                AddTo1ColsBlock(texts);
                AddTo1ColsBlock(values);
            }
        }

        private static void GetFirstLastDate(out DateTime firstdate, out DateTime lastDate)
        {
            firstdate = BaseGraphViewModel.CurrentRangeMinimum;
            lastDate = BaseGraphViewModel.CurrentRangeMaximum;


            // Falls back to the full graph date range when no selection range is set or the
            // selection has zero width.
            if (firstdate == default(DateTime) || lastDate == default(DateTime) || firstdate == lastDate)
                GetFirstLastDateGraph(out firstdate, out lastDate);
        }

        private static void GetFirstLastDateGraph(out DateTime firstdate, out DateTime lastDate)
        {
            firstdate = BaseGraphViewModel.CurrentDateMinimum;
            lastDate = BaseGraphViewModel.CurrentDateMaximum;
        }

        protected virtual void AddTable()
        {
            // The seven columns add up to exactly four times this width (w + w/2 + (w/2 − 0.1) +
            // 0.2 + (w − 0.1) + w/2 + w/2 = 4w), so the table fills the page width; with 16 cm the
            // widths are 4, 2, 1.9, 0.2, 3.9, 2 and 2 cm.
            var width = PageWidthInCm / 4;
            Section.AddParagraph(" ");
            Table = Section.AddTable();
            Table.Borders.Top.Width = 0;
            Table.Borders.Bottom.Width = 0;
            Table.Borders.Left.Width = 0;
            Table.Borders.Right.Width = 0;
            Table.Rows.LeftIndent = 0;
            Table.Borders.Visible = true;

            // Columns 0–2 form the left boxed group (name, unit, value), with borders only on the
            // outer edges.
            var column = Table.AddColumn(Unit.FromCentimeter(width));
            column.Format.Alignment = ParagraphAlignment.Left;
            column.Borders.Left.Width = 0.5;
            column.Borders.Top.Width = 0.5;
            column.Borders.Bottom.Width = 0.5;
            column.Borders.Right.Width = 0;

            column = Table.AddColumn(Unit.FromCentimeter(width / 2));
            column.Format.Alignment = ParagraphAlignment.Justify;
            column.Borders.Left.Width = 0;
            column.Borders.Top.Width = 0.5;
            column.Borders.Bottom.Width = 0.5;
            column.Borders.Right.Width = 0;

            column = Table.AddColumn(Unit.FromCentimeter(width / 2 - 0.1));
            column.Format.Alignment = ParagraphAlignment.Left;
            column.Borders.Left.Width = 0;
            column.Borders.Top.Width = 0.5;
            column.Borders.Bottom.Width = 0.5;
            column.Borders.Right.Width = 0.5;

            // A 0.2 cm borderless spacer separates the two groups; AddMeasureValue writes the
            // right group starting at column 4.
            column = Table.AddColumn(Unit.FromCentimeter(0.2));
            column.Format.Alignment = ParagraphAlignment.Justify;
            column.Borders.Left.Width = 0;
            column.Borders.Top.Width = 0;
            column.Borders.Bottom.Width = 0;
            column.Borders.Right.Width = 0;

            // Columns 4–6 form the right boxed group, set up like the left one.
            column = Table.AddColumn(Unit.FromCentimeter(width - 0.1));
            column.Format.Alignment = ParagraphAlignment.Left;
            column.Borders.Left.Width = 0.5;
            column.Borders.Top.Width = 0.5;
            column.Borders.Bottom.Width = 0.5;
            column.Borders.Right.Width = 0;

            column = Table.AddColumn(Unit.FromCentimeter(width / 2));
            column.Format.Alignment = ParagraphAlignment.Left;
            column.Borders.Left.Width = 0;
            column.Borders.Top.Width = 0.5;
            column.Borders.Bottom.Width = 0.5;
            column.Borders.Right.Width = 0;

            column = Table.AddColumn(Unit.FromCentimeter(width / 2));
            column.Format.Alignment = ParagraphAlignment.Left;
            column.Borders.Left.Width = 0;
            column.Borders.Top.Width = 0.5;
            column.Borders.Bottom.Width = 0.5;
            column.Borders.Right.Width = 0.5;

            FillTable();
        }

        protected void AddGraph(int height = 400, bool rotate = false)
        {
            try
            {
                // Writes the graph values to a PNG file, whose path is then embedded below the
                // caption.
                var writer = new PngGraphViewModel(_includeProperties.SelectedGraphSection);
                writer.WritePngFile(Container.SelectedControl.GraphValues, height, rotate);
                var p3 = Section.AddParagraph();
                p3.Format.SpaceBefore = "0.5cm";
                p3.Format.SpaceAfter = "0.6cm";
                p3.AddText(
                    $"{Resources.HistoryOfMeasurement} {Resources.From__date_} {((IMeasurementDateContainer)Container).MeasurementDate.Date:G}");
                // The caption gets a small time range: the marked selection range when marked
                // averages are used, otherwise the full graph range when only a section of the
                // graph is selected.
                if (_includeProperties.UseMarkedAvgValues)
                {
                    GetFirstLastDate(out var firstdate, out var lastdate);
                    var t = new FormattedText() {Size = 8};
                    t.AddText(
                        $" {Resources.From__time_} {firstdate:T} - {lastdate:T}");
                    p3.Add(t);
                }
                else if (_includeProperties.SelectedGraphSection)
                {
                    GetFirstLastDateGraph(out var firstdate, out var lastdate);
                    var t = new FormattedText() {Size = 8};
                    t.AddText(
                        $" {Resources.From__time_} {firstdate:T} - {lastdate:T}");
                    p3.Add(t);
                }

                // Any exception in this block is caught and ignored so the rest of the report is
                // still produced; if it happens after p3 was added, the caption stays without an
                // image.
                p3.AddImage(MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes.ImageSource.FromFile(writer.PngFileName));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Fills three consecutive cells starting at column: name, unit and the formatted value;
        /// column is 0 for the left group and 4 for the right.
        /// </summary>
        protected virtual void AddMeasureValue(IMeasureValue item, Row row, int column,
            DateTime firstDate = default(DateTime), DateTime lastDate = default(DateTime))
        {
            if (_includeProperties.UseAvgValues && (item.GetAverageList?.Count > 0))
            {
                var rowName = ((ISelection)item).Name;
                // Names are cut to 15 characters in average mode to leave room for the small
                // italic average marker.
                if (rowName.Length > 15) rowName = rowName.Substring(0, 15);
                var paragraph = row.Cells[column++].AddParagraph();
                paragraph.AddText(rowName);
                var ft = paragraph.AddFormattedText(" " + Resources.Avg, TextFormat.Italic);
                ft.Size = 8;
                row.Cells[column++].AddParagraph(((ISelection)item).Unit ?? string.Empty);
                // Both dates are set only when FillTable found a marked range; otherwise the
                // precomputed average list is used.
                if (firstDate != default(DateTime) && lastDate != default(DateTime))
                {
                    // Picks the first value dated no more than half a second before firstDate;
                    // e.g. with firstDate 10:00:00 and values at 09:59:58, 09:59:59.7 and
                    // 10:00:01, it picks 09:59:59.7. The same test finds the start of the
                    // last-date window.
                    var firstValue = item.ValueList.FirstOrDefault(c => (firstDate.Subtract(c.Date) <= TimeSpan.FromSeconds(0.5)));
                    var lastValue = item.ValueList.FirstOrDefault(c => (lastDate.Subtract(c.Date) <= TimeSpan.FromSeconds(0.5)));
                    
                    // When no matching value is found, the raw range bound is used instead, so the
                    // average still covers the requested range.
                    var avgList =
                        item.ValueList.Where(c => c.Date >= (firstValue?.Date ?? firstDate) && c.Date <= (lastValue?.Date ?? lastDate))
                            .Select(val => val.Value);
                    var avg =( avgList!=null && avgList.Count() > 0) ? avgList.Average() : double.NaN;
                    row.Cells[column].AddParagraph(item.GetFormatedValue(avg));
                }
                else
                {
                    // Shows the newest entry of the average list; NaN is passed to the formatter
                    // when the value list is empty.
                    var avg = item.GetValueList.Count > 0 ? item.GetAverageList.Last().Value : double.NaN;
                    row.Cells[column].AddParagraph(item.GetFormatedValue(avg));
                }
            }
            else
            {
                row.Cells[column++].AddParagraph(((ISelection)item).Name);
                row.Cells[column++].AddParagraph(((ISelection)item).Unit ?? string.Empty);
                // Without averaging the newest raw value is shown, or NaN when there is none.
                var value = item.GetValueList.Count > 0 ? item.GetValueList.Last().Value : double.NaN;
                row.Cells[column].AddParagraph(item.GetFormatedValue(value));
            }
        }

        protected virtual void FillTable()
        {
            var first = true;
            DateTime firstDate = default(DateTime);
            DateTime lastDate = default(DateTime); ;
            // The marked range is computed once here for all rows, falling back to the full graph
            // range when either bound is unset.
            if (_includeProperties.UseAvgValues && _includeProperties.UseMarkedAvgValues)
            {
                firstDate = BaseGraphViewModel.CurrentRangeMinimum;
                lastDate = BaseGraphViewModel.CurrentRangeMaximum;

                if (firstDate == default(DateTime) || lastDate == default(DateTime))
                {
                    firstDate = BaseGraphViewModel.CurrentDateMinimum;
                    lastDate = BaseGraphViewModel.CurrentDateMaximum;
                }
            }

            // Two items go into each row, so the step is 2; a null collection gives no rows, and
            // with an odd count the last row has only the left group filled.
            for (var i = 0; i < Container.SelectedControl.TableValues.Collection?.Count; i += 2)
            {
                var item = Container.SelectedControl.TableValues.Collection[i];
                var row = Table.AddRow();
                row.TopPadding = 5;
                row.BottomPadding = 5;
                AddMeasureValue(item, row, 0, firstDate, lastDate);
                if (i < Container.SelectedControl.TableValues.Collection.Count - 1)
                {
                    item = Container.SelectedControl.TableValues.Collection[i + 1];
                    AddMeasureValue(item, row, 4, firstDate, lastDate);
                    // From the second row on, each row with two items lowers the graph height by
                    // 50 while first stays true; e.g. rows at i = 2, 4, 6 give 350, 300 and 250.
                    if (i > 0 & first)
                    {
                        first = SetNewGraphHeight(first);
                    }
                }
            }
        }

        protected bool SetNewGraphHeight(bool resize = false, int offset = 50)
        {
            // Subtracts offset when asked to resize or when the height was already lowered; below
            // 150 it resets to 400 and returns false, which makes FillTable stop shrinking.
            if (resize || _graphHeight < 400) _graphHeight -= offset;
            if (_graphHeight < 150)
            {
                resize = false;
                _graphHeight = 400;
            }

            return resize;
        }

        protected Table Table;

        public virtual Document AddHeaderToDocument(Document document)
        {
            // The title suffix comes from GetTitle and depends on the container type.
            var title = $"{Resources.TestReport} {GetTitle()}";

            return AddHeaderAndDateToDocument(document, title);
        }

        private string GetTitle()
        {
            // Converts the program name from UTF-8 to ASCII with an empty replacement, so any
            // non-ASCII character is dropped; "Prüfung" becomes "Prfung".
            if (Container is DadexModels.Model.MeasurementDateContainer measureDateContainer)
                return System.Text.Encoding.ASCII.GetString(
                System.Text.Encoding.Convert(
                    System.Text.Encoding.UTF8,
                    System.Text.Encoding.GetEncoding(
                        System.Text.Encoding.ASCII.EncodingName,
                        new System.Text.EncoderReplacementFallback(string.Empty),
                        new System.Text.DecoderExceptionFallback()),
                    System.Text.Encoding.UTF8.GetBytes(measureDateContainer.MeasureControl.MeasureProgramName)));

            if (Container is SELROVIA.Modbus.Devices.BaseSavedModbusDevice modbusContainer)
                return modbusContainer.Info;

            // MQTT devices get a " (remote)" suffix after their info.
            if (Container is MqttCommunication.Devices.SavedMqttDevice mqttContainer)
                return mqttContainer.Info + " (remote)";

            return ((IMeasurementDateContainer)Container).Info;
        }

        protected virtual void AddMeasurementHeader()
        {
            var text =
                $"{Resources.Measurement} {Resources.From__date_} {((IMeasurementDateContainer)Container).MeasurementDate.Date:G}";
            AddHeaderWithLine(text);
        }
    }
}
