/*
 * Puts the user's own address at the top of a report: an image, then a framed three-line address
 * on the right. It does this only when the address is saved in the database, so an unsaved address
 * adds nothing. The frame is placed on the page, so a spacer paragraph follows to push later
 * content below it.
 */
using ClientModels.Models;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using VelvaNix.PdfService.Pdf;
using VelvaNix.Properties;

namespace VelvaNix.Service.Pdf.Writer
{
    public class PdfOwnAddressWriter : PdfBaseWriter
    {
        private OwnAddressModel _ownAddress;
        public override Document AddContentToDocument(Document document)
        {
            PdfDocument = document;
            if (OwnAddress.IsSavedInDB)
            {
                AddImageToSection("");
                CreateAddressFrame();
                AddOwnAddress();
            }

            return PdfDocument;
        }

        /// <summary>
        /// Created in CreateAddressFrame and filled in AddOwnAddress, so these two must run in that
        /// order.
        /// </summary>
        private TextFrame AddressFrame { get; set; }

        /// <summary>
        /// Loaded from the repository on first use and reused for the life of this writer.
        /// </summary>
        private OwnAddressModel OwnAddress => _ownAddress ?? (_ownAddress = new OwnAddressModel(VelvaNix.Database.RepositoryAccess.Repo));

        private void CreateAddressFrame()
        {
            AddressFrame = Section.AddTextFrame();
            AddressFrame.Height = "3.0cm";
            AddressFrame.Width = "7.0cm";
            // Right-aligned to the margin and measured from the top of the page, so its place does
            // not depend on earlier section content.
            AddressFrame.Left = ShapePosition.Right;
            AddressFrame.RelativeHorizontal = RelativeHorizontal.Margin;
            AddressFrame.WrapFormat.DistanceTop = "2.5cm";
            AddressFrame.RelativeVertical = RelativeVertical.Page;
        }

        private void AddOwnAddress()
        {
            var p = AddressFrame.AddParagraph();
            p.AddText(OwnAddress.GetNameForAddress());
            p.AddLineBreak();
            p.AddText(OwnAddress.GetStreetAndNumber());
            p.AddLineBreak();
            p.AddText(OwnAddress.GetPostalCodeAndCity());

            p = Section.AddParagraph("");
            // The 3 cm space keeps the following content from running into the address frame.
            p.Format.SpaceBefore = "3.0cm";
        }
    }
}
