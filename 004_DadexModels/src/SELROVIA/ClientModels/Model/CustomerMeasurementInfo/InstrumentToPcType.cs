/*
 * Maps the InstrumentToPc root element in the schema's XML namespace for the XmlSerializer:
 * Version, Instrument and TransmissionState are written as child elements in that order, followed
 * by the Customer entries, with TransmissionId as an attribute of the root. Every property just
 * reads or writes its backing field, so the class validates nothing and only carries data between
 * the serializer and its callers.
 */
namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;
    using Protocol;


    /// <summary>
    /// CYMEMEX answer to a transfer from the instrument (-r): the instrument and the customers with their fireplaces and measurements.
    /// Written from its callers (Helper/CymemexItemsCreator in 010) in the style of the CYMEMEX schema classes here.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    [System.Xml.Serialization.XmlRootAttribute("InstrumentToPc", Namespace="urn:CYMEMEX-schema", IsNullable=false)]
    public partial class InstrumentToPcType {
        
        private VersionType versionField;
        
        private InstrumentType instrumentField;
        
        private TransmissionStateType transmissionStateField;
        
        /// <summary>
        /// Serialized as one Customer element per array entry with no wrapping element; a null
        /// array writes none, and reading collects consecutive Customer elements back into the
        /// array.
        /// </summary>
        private CustomerType[] customerField;
        
        /// <summary>
        /// Written as an attribute of the root; when null the attribute is left out.
        /// </summary>
        private string transmissionIdField;
        
        /// <remarks/>
        public VersionType Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        /// <remarks/>
        public InstrumentType Instrument {
            get {
                return this.instrumentField;
            }
            set {
                this.instrumentField = value;
            }
        }
        
        /// <remarks/>
        public TransmissionStateType TransmissionState {
            get {
                return this.transmissionStateField;
            }
            set {
                this.transmissionStateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Customer")]
        public CustomerType[] Customer {
            get {
                return this.customerField;
            }
            set {
                this.customerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TransmissionId {
            get {
                return this.transmissionIdField;
            }
            set {
                this.transmissionIdField = value;
            }
        }
    }
}
