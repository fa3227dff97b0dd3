namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class BoilerSurfaceType {
        
        private MeasValueType[] itemsField;
        
        private ItemsChoiceType3[] itemsElementNameField;


        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Area", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("HeatFlow", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("HeatTransferRate", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Length", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("TempAvg", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Temp_1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Temp_2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Temp_3", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Width", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public MeasValueType[] Items {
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
        public ItemsChoiceType3[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }
}
