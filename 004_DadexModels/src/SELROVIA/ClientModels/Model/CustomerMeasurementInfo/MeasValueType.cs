namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class MeasValueType {
        
        private UnitType unitField;
        
        private AvgType averageField;
        
        private bool averageFieldSpecified;
        
        private ErrorType errorField;
        
        private bool errorFieldSpecified;
        
        private float uncertaintyField;
        
        private bool uncertaintyFieldSpecified;
        
        private float evaluationValueField;
        
        private bool evaluationValueFieldSpecified;
        
        private float valueMinusUncertaintyField;
        
        private bool valueMinusUncertaintyFieldSpecified;
        
        private float valuePlusUncertaintyField;
        
        private bool valuePlusUncertaintyFieldSpecified;
        
        private float valueField;

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public UnitType Unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public AvgType Average {
            get {
                return this.averageField;
            }
            set {
                this.averageField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AverageSpecified {
            get {
                return this.averageFieldSpecified;
            }
            set {
                this.averageFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public ErrorType Error {
            get {
                return this.errorField;
            }
            set {
                this.errorField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ErrorSpecified {
            get {
                return this.errorFieldSpecified;
            }
            set {
                this.errorFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float Uncertainty {
            get {
                return this.uncertaintyField;
            }
            set {
                this.uncertaintyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UncertaintySpecified {
            get {
                return this.uncertaintyFieldSpecified;
            }
            set {
                this.uncertaintyFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float EvaluationValue {
            get {
                return this.evaluationValueField;
            }
            set {
                this.evaluationValueField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EvaluationValueSpecified {
            get {
                return this.evaluationValueFieldSpecified;
            }
            set {
                this.evaluationValueFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float ValueMinusUncertainty {
            get {
                return this.valueMinusUncertaintyField;
            }
            set {
                this.valueMinusUncertaintyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValueMinusUncertaintySpecified {
            get {
                return this.valueMinusUncertaintyFieldSpecified;
            }
            set {
                this.valueMinusUncertaintyFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public float ValuePlusUncertainty {
            get {
                return this.valuePlusUncertaintyField;
            }
            set {
                this.valuePlusUncertaintyField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ValuePlusUncertaintySpecified {
            get {
                return this.valuePlusUncertaintyFieldSpecified;
            }
            set {
                this.valuePlusUncertaintyFieldSpecified = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlTextAttribute()]
        public float Value {
            get {
                return this.valueField;
            }
            set {
                this.valueField = value;
            }
        }
    }
}
