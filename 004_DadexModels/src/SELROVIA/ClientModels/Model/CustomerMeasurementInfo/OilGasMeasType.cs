namespace SELROVIA.ClientModels.Model.CustomerMeasurementInfo {
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class OilGasMeasType {
        
        private object[] itemsField;
        
        private ItemsChoiceType[] itemsElementNameField;


        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CO2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO2_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO_Dil", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO_Dil_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO_Dil_Exh", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO_Dil_Ring", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO_Norm", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO_Norm_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO_Norm_Exh", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO_Norm_Mgkwh", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Date", typeof(System.DateTime), DataType="date")]
        [System.Xml.Serialization.XmlElementAttribute("Duration_44B", typeof(string), DataType="nonNegativeInteger")]
        [System.Xml.Serialization.XmlElementAttribute("Efficiency", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Efficiency_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("InstrumentId", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Lambda", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Lambda_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NO2_Dil", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NO2_Dil_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NO2_Norm", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NO2_Norm_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NO_Dil", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NO_Dil_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NO_Norm", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NO_Norm_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NOx_Dil", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NOx_Dil_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NOx_Norm", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("NOx_Norm_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("O2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("O2Ref", typeof(float))]
        [System.Xml.Serialization.XmlElementAttribute("O2Ref_44B", typeof(float))]
        [System.Xml.Serialization.XmlElementAttribute("O2_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("O2_Diff_Ring", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("O2_Exh", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("O2_Ring", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("OilDeriv", typeof(bool))]
        [System.Xml.Serialization.XmlElementAttribute("P_Draft", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("P_Ring", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Ph_Cond", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Q_Flue", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Q_Flue_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SO2_Dil", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SO2_Dil_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SO2_Norm", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SO2_Norm_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SootAvg", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Soot_1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Soot_2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Soot_3", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Air", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Air_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Boiler", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Dew", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Dew_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Flue", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Flue_44B", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Ring", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Time", typeof(System.DateTime), DataType="time")]
        [System.Xml.Serialization.XmlElementAttribute("BoilerWaterTemperature", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO21", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CO22", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("COAirFree0", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CONoEqValue", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("COSValue", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("COSmvf", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("ChimneyLossGross", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("ChimneyLossGross1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("ChimneyLossNet", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("ChimneyLossNet1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Derivate", typeof(bool))]
        [System.Xml.Serialization.XmlElementAttribute("Draft", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Draft1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Draft2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("EfficiencyGross", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("EfficiencyGross1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("EfficiencyNet", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("EfficiencyNet1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("ExcessAirRatio", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("ExcessAirRatio1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueGasLossGross", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueGasLossGross1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueGasLossNet", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueGasLossNet1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueTemperatureGross", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueTemperatureGross1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueTemperatureGross2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueTemperatureNet", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueTemperatureNet1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueTemperatureNet2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("InstrumentID", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("NO", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("O21", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("O2Diff", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("O2Ref1", typeof(float))]
        [System.Xml.Serialization.XmlElementAttribute("Pressure", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("ROAfterDraft", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("ROAfterDraft1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("ROAfterDraft2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SO2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SO21", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Soot", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Soot1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SootNo1", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SootNo2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SootNo3", typeof(MeasValueType))]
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
        public ItemsChoiceType[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }
}
