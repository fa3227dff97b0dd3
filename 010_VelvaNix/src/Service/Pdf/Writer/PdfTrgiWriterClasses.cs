/*
 * Builds PDF test reports for one family of measurement programs on top of the other-measurement
 * writer. The report has a title and date header, a device block with empty pipe-type checkboxes,
 * an optional comment block, and extra value rows for a few value IDs. The base constructor
 * captures the comment flag and then clears it before the parent constructor runs, so only this
 * class writes the comment. Each subclass only picks the two subheading texts and whether customer
 * info is dropped, which in turn sets the graph height.
 */
using DadexModels.Model;
using DadexModels.Model.Commands;
using DatabaseClasses;
using SELROVIA.DADEx.Interface;
using SELROVIA.DADEx.Types;
using VelvaNix.PdfService.Pdf;
using VelvaNix.Properties;
using PdfSharpCore.Charting;
using System.Collections.Generic;
using System.Linq;
using System;
using ClientModels.Models.Measurement;
using CommandCommunication.Interface;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Shapes.Charts;
using MigraDocCore.DocumentObjectModel.Tables;

namespace VelvaNix.Service.Pdf.Writer
{
    public class PdfTrgiBaseWriter : PdfOtherMeasurementWriter
    {
        #region Properties

        /// <summary>
        /// Title text printed after the report prefix; the constructor fills it with the measure
        /// program name.
        /// </summary>
        protected string _headerTitle;
        /// <summary>
        /// Left and right subheading texts; subclass constructors set them after the base
        /// constructor returns, and they are first read in AddHeaderToDocument.
        /// </summary>
        protected string _subHeaderTitleLeft;
        protected string _subHeaderTitleRight;

        /// <summary>
        /// Holds the caller's comment choice from before NoComment cleared it on the properties
        /// passed to the parent.
        /// </summary>
        private readonly bool _includeComment;

        #endregion

        /// <summary>
        /// The argument includeProperties.IncludeComment is evaluated before the private
        /// constructor calls NoComment, so the flag is captured while it still holds the caller's
        /// value.
        /// </summary>
        public PdfTrgiBaseWriter(MeasurementContainer container, IncludeProperties includeProperties) : this(container, includeProperties, includeProperties.IncludeComment)
        {
        }

        /// <summary>
        /// The parent gets properties with IncludeComment set to false, so the parent does not
        /// write its own comment and AddMeasurementInfo writes one instead.
        /// </summary>
        private PdfTrgiBaseWriter(MeasurementContainer container, IncludeProperties includeProperties, bool includeComment) : base(container, NoComment(includeProperties))
        {
            _headerTitle = container.MeasureControl.MeasureProgramName;

            // Because of missing customer information, graph will be much higher.
            _graphHeight = includeProperties.IncludeCustomerInfo ? 175 : 290;

            _includeComment = includeComment;
        }

        #region WriteHeaderMethods

        /// <summary>
        /// Keeps the given document in PdfDocument and adds the header paragraph to Section. The
        /// tabs split each header line into a left and a right part: title then date, and left
        /// subheading then right subheading.
        /// </summary>
        public override Document AddHeaderToDocument(Document document)
        {
            PdfDocument = document;

            Paragraph header = Section.AddParagraph(Resources.TestReport + " " + _headerTitle, "Heading");
            header.AddTab();
            header.AddFormattedText(DateTime.Now.ToShortDateString(), "Normal");
            header.AddLineBreak();
            header.AddFormattedText(_subHeaderTitleLeft, "SubHeading");
            header.AddTab();
            header.AddFormattedText(_subHeaderTitleRight, "SubHeading");

            return PdfDocument;
        }

        #endregion

        #region ValueWriter

        protected override void AddMeasureValue(IMeasureValue item, Row row, int column, DateTime firstDate = default, DateTime lastDate = default)
        {
            // Value IDs 60 and 70 get start, end and difference rows, and 56 gets min, max and
            // average rows. Every other ID goes to the parent writer.
            switch (item.ValueID)
            {
                case 60:
                case 70:
                    AddStartEndAvgMeasureValue(item, row, column);
                    break;


                case 56:
                    AddMinMaxAvgMeasureValue(item, row, column);
                    break;

                default:
                    base.AddMeasureValue(item, row, column);
                    break;
            }
        }

        /// <summary>
        /// Stacks three entries into each of three adjacent cells: the label in column, the unit in
        /// column+1 and the value in column+2. The caller's row must have at least column+3 cells.
        /// </summary>
        protected static void AddStartEndAvgMeasureValue(IMeasureValue item, Row row, int column)
        {
            row.Cells[column].AddParagraph($"{item.Name} Start");
            row.Cells[column + 1].AddParagraph(item.Unit);
            // An empty value list gives NaN, which is still passed through GetFormatedValue rather
            // than skipped.
            double start = item.GetValueList.Count > 0 ? item.GetValueList.First().Value : double.NaN;
            row.Cells[column + 2].AddParagraph($"{item.GetFormatedValue(start)}");

            row.Cells[column].AddParagraph($"{item.Name} End");
            row.Cells[column + 1].AddParagraph(item.Unit);
            double end = item.GetValueList.Count > 0 ? item.GetValueList.Last().Value : double.NaN;
            row.Cells[column + 2].AddParagraph($"{item.GetFormatedValue(end)}");

            row.Cells[column].AddParagraph($"{item.Name} Diff");
            row.Cells[column + 1].AddParagraph(item.Unit);
            // The difference comes from the item's DiffStartEnd property, not from the start and
            // end values computed above.
            row.Cells[column + 2].AddParagraph($"{item.GetFormatedValue(item.DiffStartEnd)}");
        }

        /// <summary>
        /// Uses the same three-cell layout as the start/end rows, but reads the item's precomputed
        /// MinValue, MaxValue and AvgValue.
        /// </summary>
        protected static void AddMinMaxAvgMeasureValue(IMeasureValue item, Row row, int column)
        {
            row.Cells[column].AddParagraph($"{item.Name} {Resources.Min}");
            row.Cells[column + 1].AddParagraph(item.Unit);
            row.Cells[column + 2].AddParagraph($"{item.GetFormatedValue(item.MinValue)}");

            row.Cells[column].AddParagraph($"{item.Name} {Resources.Max}");
            row.Cells[column + 1].AddParagraph(item.Unit);
            row.Cells[column + 2].AddParagraph($"{item.GetFormatedValue(item.MaxValue)}");

            row.Cells[column].AddParagraph($"{item.Name} {Resources.Avg}");
            row.Cells[column + 1].AddParagraph(item.Unit);
            row.Cells[column + 2].AddParagraph($"{item.GetFormatedValue(item.AvgValue)}");
        }

        #endregion

        #region MeasurementInfo

        protected override void AddMeasurementInfo()
        {
            MeasurementContainer container = Container as MeasurementContainer;
            MeasureControl measureControl = container.MeasureControl;
            DeviceInfo32 messInfo = container.DeviceInfo.DeviceInfo;

            // Writes five labels against nine values: the pipe-type label sits beside the first of
            // five checkbox lines.
            Add1ColsBlock(true);
            AddTo1ColsBlock(new List<string>
            {
                $"{Resources.DeviceType}:",
                $"{Resources.Medium}:",
                $"{Resources.SerialNumber}:",
                $"{Resources.FirmwareVersion}:",
                $"{Resources.PipeType}:"
            });
            // When the measurement has no medium, an underscore line is printed so the medium can
            // be filled in by hand. A null fuel name becomes an empty string.
            List<string> secondRow = new List<string>
            {
                $"{messInfo.UnitType}",
                !measureControl.HasNoMedium
                    ? (measureControl.FuelName ?? "")
                    : @"________________________",
                (messInfo.MIN.Serial ?? ""),
                @"" + messInfo.Softwareversion
            };
            // The checkboxes are always printed unticked; the pipe type is not read from the
            // measurement.
            secondRow.Add("[ ] " + Resources.ChoosePipeType1);
            secondRow.Add("[ ] " + Resources.ChoosePipeType2);
            secondRow.Add("[ ] " + Resources.ChoosePipeType3);
            secondRow.Add("[ ] " + Resources.ChoosePipeType4);
            secondRow.Add("[ ] " + Resources.ChoosePipeType5);
            AddTo1ColsBlock(secondRow);

            // Comment
            if (_includeComment)
            {
                // The comment is looked up by the measurement date; when its text is empty, an
                // underscore line leaves space for a handwritten comment.
                MeasurementComment comment = new MeasurementComment(container.MeasurementDate);
                string text = @"______________________";
                if (comment.Text.Length > 0) text = comment.Text;

                Add1ColsBlock(true);
                AddTo1ColsBlock(new List<string>
                {
                    $"{Resources.Comment}:"
                });
                AddTo1ColsBlock(new List<string>
                {
                    text
                });

                // Little hack to set new graph height with comment
                int lines = text.Split('\n').Length;
                // The height passed on is 30 per text line, split on '\n'. For example, a
                // three-line comment gives 90, and the underscore placeholder gives 30.
                SetNewGraphHeight(false, lines * 30);
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// These helpers set a flag on the given properties and return the same instance, so they
        /// can be used inline in a base-constructor call.
        /// </summary>
        protected static IncludeProperties NoCustomerInfo(IncludeProperties includeProperties)
        {
            includeProperties.IncludeCustomerInfo = false;
            return includeProperties;
        }

        protected static IncludeProperties NoComment(IncludeProperties includeProperties)
        {
            includeProperties.IncludeComment = false;
            return includeProperties;
        }

        #endregion
    }

    public class PdfDWA139Writer : PdfTrgiBaseWriter
    {
        /// <summary>
        /// Drops customer info, giving the taller 290 graph, and uses the TRGI documentation
        /// subheadings.
        /// </summary>
        public PdfDWA139Writer(MeasurementContainer container, IncludeProperties includeProperties) : base(container, NoCustomerInfo(includeProperties))
        {
            _subHeaderTitleLeft = Resources.TitleDocumentationTRGI_LeftAligned;
            _subHeaderTitleRight = Resources.TitleDocumentationTRGI_RightAligned;
        }
    }

    public class PdfTrgiBelastPruefWriter : PdfTrgiBaseWriter
    {
        /// <summary>
        /// Same settings as PdfDWA139Writer: no customer info and the TRGI documentation
        /// subheadings.
        /// </summary>
        public PdfTrgiBelastPruefWriter(MeasurementContainer container, IncludeProperties includeProperties) : base(container, NoCustomerInfo(includeProperties))
        {
            _subHeaderTitleLeft = Resources.TitleDocumentationTRGI_LeftAligned;
            _subHeaderTitleRight = Resources.TitleDocumentationTRGI_RightAligned;
        }
    }

    public class PdfTrgiDichtPruefWriter : PdfTrgiBaseWriter
    {
        /// <summary>
        /// No customer info, with the TRGI TRF subheadings.
        /// </summary>
        public PdfTrgiDichtPruefWriter(MeasurementContainer container, IncludeProperties includeProperties) : base(container, NoCustomerInfo(includeProperties))
        {
            _subHeaderTitleLeft = Resources.TitleDocumentationTRGI_TRF_LeftAligned;
            _subHeaderTitleRight = Resources.TitleDocumentationTRGI_TRF_RightAligned;
        }
    }

    public class PdfTrgiGebrauchPruefWriter : PdfTrgiBaseWriter
    {
        /// <summary>
        /// The only subclass that keeps the caller's customer-info setting, so its graph height can
        /// be 175. It has an empty right subheading.
        /// </summary>
        public PdfTrgiGebrauchPruefWriter(MeasurementContainer container, IncludeProperties includeProperties)
            : base(container, includeProperties)
        {
            _subHeaderTitleLeft = Resources.TitleDocumentationDVGW_LeftAligned;
            _subHeaderTitleRight = string.Empty;
        }
    }

    public class PdfTrgiLeitPruefWriter : PdfTrgiBaseWriter
    {
        /// <summary>
        /// No customer info, with the DIN test-criteria subheadings.
        /// </summary>
        public PdfTrgiLeitPruefWriter(MeasurementContainer container, IncludeProperties includeProperties) : base(container, NoCustomerInfo(includeProperties))
        {
            _subHeaderTitleLeft = Resources.TitleTestcriteriaDIN_LeftAligned;
            _subHeaderTitleRight = Resources.TitleTestcriteriaDIN_RightAligned;
        }
    }
}
