/*
 * MvvmLight message bundling a customer, a site and a measurement container, all settable after
 * construction and null until set.
 */
using CommandCommunication.Interface;
using GalaSoft.MvvmLight.Messaging;
using ClientModels.Models;

namespace VelvaNix.Message
{
    public class PDFExportMessage : MessageBase
    {
        public CustomerModel Customer { get; set; }
        public SiteModel Site { get; set; }

        public IMeasurementContainer Container { get; set; }
    }
}
