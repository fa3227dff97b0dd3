namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class SolidMeasType {
        
        private object[] itemsField;
        
        private ItemsChoiceType1[] itemsElementNameField;


        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CO_Dil", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO_Norm", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Date", typeof(System.DateTime), DataType="date")]
        [System.Xml.Serialization.XmlElementAttribute("Duration", typeof(string), DataType="nonNegativeInteger")]
        [System.Xml.Serialization.XmlElementAttribute("DustMass", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Dust_Dil", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Dust_Norm", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("InstrumentId", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Load", typeof(LoadType))]
        [System.Xml.Serialization.XmlElementAttribute("Moisture", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("MoistureValues", typeof(float))]
        [System.Xml.Serialization.XmlElementAttribute("O2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("O2Ref", typeof(float))]
        [System.Xml.Serialization.XmlElementAttribute("P_Draft", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Q_Flue", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Sleeve", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("SuctionVolume", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Air", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Boiler", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Flue", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Time", typeof(System.DateTime), DataType="time")]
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
        public ItemsChoiceType1[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }
}
