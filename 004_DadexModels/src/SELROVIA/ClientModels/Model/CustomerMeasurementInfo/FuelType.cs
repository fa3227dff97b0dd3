namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class FuelType {
        
        private string nameField;
        
        private AggregateType aggregateField;
        
        private bool aggregateFieldSpecified;
        
        private float a2Field;
        
        private bool a2FieldSpecified;
        
        private float bField;
        
        private bool bFieldSpecified;
        
        private float cO2MaxField;
        
        private bool cO2MaxFieldSpecified;
        
        private float o2RefField;
        
        private bool o2RefFieldSpecified;
        
        private float lhvField;
        
        private bool lhvFieldSpecified;
        
        private float uhvField;
        
        private bool uhvFieldSpecified;
        
        private float v_AirDryField;
        
        private bool v_AirDryFieldSpecified;
        
        private float v_FlueDryField;
        
        private bool v_FlueDryFieldSpecified;
        
        private float v_FlueWetField;
        
        private bool v_FlueWetFieldSpecified;
        
        private float m_H2oField;
        
        private bool m_H2oFieldSpecified;
        
        private FuelIdType fuelIdField;

        /// <remarks/>
        public string Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        /// <remarks/>
        public AggregateType Aggregate {
            get {
                return this.aggregateField;
            }
            set {
                this.aggregateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AggregateSpecified {
            get {
                return this.aggregateFieldSpecified;
            }
            set {
                this.aggregateFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float A2 {
            get {
                return this.a2Field;
            }
            set {
                this.a2Field = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool A2Specified {
            get {
                return this.a2FieldSpecified;
            }
            set {
                this.a2FieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float B {
            get {
                return this.bField;
            }
            set {
                this.bField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BSpecified {
            get {
                return this.bFieldSpecified;
            }
            set {
                this.bFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float CO2Max {
            get {
                return this.cO2MaxField;
            }
            set {
                this.cO2MaxField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CO2MaxSpecified {
            get {
                return this.cO2MaxFieldSpecified;
            }
            set {
                this.cO2MaxFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float O2Ref {
            get {
                return this.o2RefField;
            }
            set {
                this.o2RefField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool O2RefSpecified {
            get {
                return this.o2RefFieldSpecified;
            }
            set {
                this.o2RefFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float Lhv {
            get {
                return this.lhvField;
            }
            set {
                this.lhvField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LhvSpecified {
            get {
                return this.lhvFieldSpecified;
            }
            set {
                this.lhvFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float Uhv {
            get {
                return this.uhvField;
            }
            set {
                this.uhvField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UhvSpecified {
            get {
                return this.uhvFieldSpecified;
            }
            set {
                this.uhvFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float V_AirDry {
            get {
                return this.v_AirDryField;
            }
            set {
                this.v_AirDryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool V_AirDrySpecified {
            get {
                return this.v_AirDryFieldSpecified;
            }
            set {
                this.v_AirDryFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float V_FlueDry {
            get {
                return this.v_FlueDryField;
            }
            set {
                this.v_FlueDryField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool V_FlueDrySpecified {
            get {
                return this.v_FlueDryFieldSpecified;
            }
            set {
                this.v_FlueDryFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float V_FlueWet {
            get {
                return this.v_FlueWetField;
            }
            set {
                this.v_FlueWetField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool V_FlueWetSpecified {
            get {
                return this.v_FlueWetFieldSpecified;
            }
            set {
                this.v_FlueWetFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        public float M_H2o {
            get {
                return this.m_H2oField;
            }
            set {
                this.m_H2oField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool M_H2oSpecified {
            get {
                return this.m_H2oFieldSpecified;
            }
            set {
                this.m_H2oFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public FuelIdType FuelId {
            get {
                return this.fuelIdField;
            }
            set {
                this.fuelIdField = value;
            }
        }
    }
}
