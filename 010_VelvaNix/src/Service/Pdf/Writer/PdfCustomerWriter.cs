/*
 * Writes the customer's number, name, street, and postal code with city into the left cell of a
 * new two-column block in the document's last section.
 */
using System.Collections.Generic;
using ClientModels.Models;
using MigraDocCore.DocumentObjectModel;
using VelvaNix.Database;
using VelvaNix.Docx2PDF;
using VelvaNix.Properties;

namespace VelvaNix.Service.Pdf.Writer
{
    public class PdfCustomerWriter : PdfBaseWriter
    {
        public PdfCustomerWriter(CustomerModel customer)
        {
            Customer = customer;
        }

        private CustomerModel Customer { get; set; }

        public override Document AddContentToDocument(Document document)
        {
            PdfDocument = document;

            AddCustomerAddress();

            return PdfDocument;
        }

        private void AddCustomerAddress()
        {
            // With no customer the document is returned unchanged.
            if (Customer == null) return;
            Add1ColsBlock(true);

            var address = new List<string>()
            {
                string.Format("{0}: {1}", Resources.labCustomerNo, Customer.CustomerNo),
                string.Format("{0}", Customer.GetNameForAddress()),
                string.Format("{0}", Customer.GetStreetAndNumber()),
                string.Format("{0}", Customer.GetPostalCodeAndCity())
            };

            // Only the left cell is filled, so the block stays open in the shared static table
            // until the next Add1ColsBlock call replaces it.
            AddTo1ColsBlock(address);

        }

    }
}
