namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;

    /// <summary>
    /// CYMEMEX request for a single measurement (program start with -o): the transmission, the fuel and
    /// the measurements it asks for. Written beside the schema classes of 004 with the members
    /// Helper/CymemexEncoding and the Cymemex view models read.
    /// </summary>
    [System.SerializableAttribute()]
    [XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    [XmlRootAttribute("SingleStart", Namespace="urn:CYMEMEX-schema", IsNullable=false)]
    public partial class SingleStartType {

        public VersionType Version { get; set; }

        public FuelIdType? FuelId { get; set; }

        public RequiredMeasurementsType RequiredMeasurements { get; set; }

        [XmlAttributeAttribute()]
        public string TransmissionId { get; set; }
    }
}
