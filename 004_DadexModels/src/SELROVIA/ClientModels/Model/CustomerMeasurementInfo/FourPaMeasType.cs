namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class FourPaMeasType {
        
        private object[] itemsField;
        
        private ItemsChoiceType2[] itemsElementNameField;


        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Date", typeof(System.DateTime), DataType="date")]
        [System.Xml.Serialization.XmlElementAttribute("Duration", typeof(string), DataType="nonNegativeInteger")]
        [System.Xml.Serialization.XmlElementAttribute("InstrumentID", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("InstrumentId", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Limit", typeof(float))]
        [System.Xml.Serialization.XmlElementAttribute("O2", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Pressure", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Result", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("Time", typeof(System.DateTime), DataType="time")]
        [System.Xml.Serialization.XmlElementAttribute("Values", typeof(string))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType2[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }
}
