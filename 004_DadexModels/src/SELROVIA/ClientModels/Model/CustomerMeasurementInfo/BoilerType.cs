namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class BoilerType {
        
        private string boilerManufacturerField;
        
        private string boilerType1Field;
        
        private string boilerYearField;
        
        private string boilerPowerField;
        
        private string burnerManufacturerField;
        
        private string burnerTypeField;
        
        private string burnerYearField;
        
        private string installationTypeField;
        
        private string burnerDesignField;
        
        private string fireplaceTypeField;
        
        private string airDuctField;
        
        private bool dataChangedField;
        
        private bool dataChangedFieldSpecified;

        /// <remarks/>
        public string BoilerManufacturer {
            get {
                return this.boilerManufacturerField;
            }
            set {
                this.boilerManufacturerField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("BoilerType")]
        public string BoilerType1 {
            get {
                return this.boilerType1Field;
            }
            set {
                this.boilerType1Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
        public string BoilerYear {
            get {
                return this.boilerYearField;
            }
            set {
                this.boilerYearField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
        public string BoilerPower {
            get {
                return this.boilerPowerField;
            }
            set {
                this.boilerPowerField = value;
            }
        }
        
        /// <remarks/>
        public string BurnerManufacturer {
            get {
                return this.burnerManufacturerField;
            }
            set {
                this.burnerManufacturerField = value;
            }
        }
        
        /// <remarks/>
        public string BurnerType {
            get {
                return this.burnerTypeField;
            }
            set {
                this.burnerTypeField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="positiveInteger")]
        public string BurnerYear {
            get {
                return this.burnerYearField;
            }
            set {
                this.burnerYearField = value;
            }
        }
        
        /// <remarks/>
        public string InstallationType {
            get {
                return this.installationTypeField;
            }
            set {
                this.installationTypeField = value;
            }
        }
        
        /// <remarks/>
        public string BurnerDesign {
            get {
                return this.burnerDesignField;
            }
            set {
                this.burnerDesignField = value;
            }
        }
        
        /// <remarks/>
        public string FireplaceType {
            get {
                return this.fireplaceTypeField;
            }
            set {
                this.fireplaceTypeField = value;
            }
        }
        
        /// <remarks/>
        public string AirDuct {
            get {
                return this.airDuctField;
            }
            set {
                this.airDuctField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool DataChanged {
            get {
                return this.dataChangedField;
            }
            set {
                this.dataChangedField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DataChangedSpecified {
            get {
                return this.dataChangedFieldSpecified;
            }
            set {
                this.dataChangedFieldSpecified = value;
            }
        }
    }
}
