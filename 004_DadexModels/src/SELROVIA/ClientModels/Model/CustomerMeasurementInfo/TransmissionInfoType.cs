namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    [System.Xml.Serialization.XmlRootAttribute("TransmissionInfo", Namespace="urn:CYMEMEX-schema", IsNullable=false)]
    public partial class TransmissionInfoType {
        
        private VersionType versionField;
        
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
