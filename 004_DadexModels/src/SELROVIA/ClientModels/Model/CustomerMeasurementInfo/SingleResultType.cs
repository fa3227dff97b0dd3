/*
 * Maps the SingleResult root element in the schema's XML namespace for the XmlSerializer: Version,
 * Instrument, TransmissionState and Fireplace are written as child elements in that order, with
 * TransmissionId as an attribute of the root. It mirrors InstrumentToPcType, except that a single
 * Fireplace element stands where that type repeats Customer entries. Properties only read or write
 * their backing fields, so nothing is validated here.
 */
namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;
    using Protocol;


    /// <summary>
    /// CYMEMEX answer to a single start (-o): the instrument and one fireplace with the measurements taken.
    /// Written from its callers (Helper/CymemexItemsCreator in 010) in the style of the CYMEMEX schema classes here.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    [System.Xml.Serialization.XmlRootAttribute("SingleResult", Namespace="urn:CYMEMEX-schema", IsNullable=false)]
    public partial class SingleResultType {
        
        /// <summary>
        /// Properties with no XML attribute become elements named after the property, here Version.
        /// </summary>
        private VersionType versionField;
        
        private InstrumentType instrumentField;
        
        private TransmissionStateType transmissionStateField;
        
        /// <summary>
        /// One Fireplace element; a null value leaves the element out rather than writing an empty
        /// one.
        /// </summary>
        private FireplaceType fireplaceField;
        
        /// <summary>
        /// Written as an attribute of the root element; null leaves it out.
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
        public FireplaceType Fireplace {
            get {
                return this.fireplaceField;
            }
            set {
                this.fireplaceField = value;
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
