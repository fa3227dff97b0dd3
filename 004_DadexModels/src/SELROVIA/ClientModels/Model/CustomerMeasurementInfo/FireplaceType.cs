namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;
    using Protocol;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class FireplaceType {
        
        private string fireplaceIdField;
        
        private RequiredMeasurementsType requiredMeasurementsField;
        
        private bool requiredMeasurementsFieldSpecified;
        
        private AddressType addressField;
        
        private string installPlaceField;
        
        private FuelType fuelField;
        
        private BoilerType boilerField;
        
        private TesterType testerField;
        
        private object[] itemsField;
        
        private string fireplaceNumberField;

        /// <remarks/>
        public string FireplaceId {
            get {
                return this.fireplaceIdField;
            }
            set {
                this.fireplaceIdField = value;
            }
        }
        
        /// <remarks/>
        public RequiredMeasurementsType RequiredMeasurements {
            get {
                return this.requiredMeasurementsField;
            }
            set {
                this.requiredMeasurementsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequiredMeasurementsSpecified {
            get {
                return this.requiredMeasurementsFieldSpecified;
            }
            set {
                this.requiredMeasurementsFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public AddressType Address {
            get {
                return this.addressField;
            }
            set {
                this.addressField = value;
            }
        }
        
        /// <remarks/>
        public string InstallPlace {
            get {
                return this.installPlaceField;
            }
            set {
                this.installPlaceField = value;
            }
        }
        
        /// <remarks/>
        public FuelType Fuel {
            get {
                return this.fuelField;
            }
            set {
                this.fuelField = value;
            }
        }
        
        /// <remarks/>
        public BoilerType Boiler {
            get {
                return this.boilerField;
            }
            set {
                this.boilerField = value;
            }
        }
        
        /// <remarks/>
        public TesterType Tester {
            get {
                return this.testerField;
            }
            set {
                this.testerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("FourPaMeasurement", typeof(FourPaMeasType))]
        [System.Xml.Serialization.XmlElementAttribute("HeatingCheck", typeof(HeatingCheckType))]
        [System.Xml.Serialization.XmlElementAttribute("OilGasMeasurement", typeof(OilGasMeasType))]
        [System.Xml.Serialization.XmlElementAttribute("SolidMeasurement", typeof(SolidMeasType))]
        [System.Xml.Serialization.XmlElementAttribute("VisualInspection", typeof(VisualInspectionType))]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="nonNegativeInteger")]
        public string FireplaceNumber {
            get {
                return this.fireplaceNumberField;
            }
            set {
                this.fireplaceNumberField = value;
            }
        }
    }
}
