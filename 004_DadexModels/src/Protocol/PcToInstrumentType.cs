namespace Protocol
{
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using SELROVIA.ClientModels.Model.CustomerMeasurementInfo;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    
    [System.Xml.Serialization.XmlRootAttribute("PcToInstrument", Namespace="urn:CYMEMEX-schema", IsNullable=false)]
    
    public partial class PcToInstrumentType {
        
        private VersionType versionField;
        
        private ControlType controlField;
        
        private CustomerType[] customerField;
        
        private TesterType[] testerField;
        
        private string transmissionIdField;
        
        public VersionType Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
            }
        }
        
        public ControlType Control {
            get {
                return this.controlField;
            }
            set {
                this.controlField = value;
            }
        }

        
        [System.Xml.Serialization.XmlElementAttribute("Customer")]
        public CustomerType[] Customer {
            get {
                return this.customerField;
            }
            set {
                this.customerField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Tester")]
        public TesterType[] Tester {
            get {
                return this.testerField;
            }
            set {
                this.testerField = value;
            }
        }
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class ControlType {
        
        private bool deleteMeasurementsField;
        
        private bool deleteMeasurementsFieldSpecified;
        
        private bool deleteCustomersField;
        
        private bool deleteCustomersFieldSpecified;
        
        private bool deleteTestersField;
        
        private bool deleteTestersFieldSpecified;
        
        private bool lockClockField;
        
        private bool lockClockFieldSpecified;
        
        private bool synchronizeClockField;
        
        private bool synchronizeClockFieldSpecified;
        
        private string selectTesterField;
        
        public bool DeleteMeasurements {
            get {
                return this.deleteMeasurementsField;
            }
            set {
                this.deleteMeasurementsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeleteMeasurementsSpecified {
            get {
                return this.deleteMeasurementsFieldSpecified;
            }
            set {
                this.deleteMeasurementsFieldSpecified = value;
            }
        }
        
        public bool DeleteCustomers {
            get {
                return this.deleteCustomersField;
            }
            set {
                this.deleteCustomersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeleteCustomersSpecified {
            get {
                return this.deleteCustomersFieldSpecified;
            }
            set {
                this.deleteCustomersFieldSpecified = value;
            }
        }
        
        public bool DeleteTesters {
            get {
                return this.deleteTestersField;
            }
            set {
                this.deleteTestersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeleteTestersSpecified {
            get {
                return this.deleteTestersFieldSpecified;
            }
            set {
                this.deleteTestersFieldSpecified = value;
            }
        }
        
        public bool LockClock {
            get {
                return this.lockClockField;
            }
            set {
                this.lockClockField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LockClockSpecified {
            get {
                return this.lockClockFieldSpecified;
            }
            set {
                this.lockClockFieldSpecified = value;
            }
        }
        
        public bool SynchronizeClock {
            get {
                return this.synchronizeClockField;
            }
            set {
                this.synchronizeClockField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SynchronizeClockSpecified {
            get {
                return this.synchronizeClockFieldSpecified;
            }
            set {
                this.synchronizeClockFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string SelectTester {
            get {
                return this.selectTesterField;
            }
            set {
                this.selectTesterField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class InstrumentType {
        
        private string manufacturerField;
        
        private string typeField;
        
        private string serialNumberField;
        
        private string certificationsField;
        
        private InstrumentPropertiesType propertiesField;
        
        private bool propertiesFieldSpecified;
        
        private System.DateTime lastCheckDateField;
        
        private bool lastCheckDateFieldSpecified;
        
        private string testCenterField;
        
        private string instrumentIdField;
        
        private string maxNumCustomersField;
        
        private string maxNumFireplacesField;
        
        private string maxNumTestersField;
        
        private string maxNumMeasurementsField;
        
        private string customerIdLengthField;
        
        private string fireplaceIdLengthField;
        
        private string numCustomersField;
        
        private string numFireplacesField;
        
        private string numTestersField;
        
        private string numMeasurementsField;
        
        private System.DateTime lastMeasurementDateField;
        
        private bool lastMeasurementDateFieldSpecified;
        
        private string selectedTesterField;
        
        private bool timeValidField;
        
        private bool timeValidFieldSpecified;
        
        public string Manufacturer {
            get {
                return this.manufacturerField;
            }
            set {
                this.manufacturerField = value;
            }
        }
        
        public string Type {
            get {
                return this.typeField;
            }
            set {
                this.typeField = value;
            }
        }
        
        public string SerialNumber {
            get {
                return this.serialNumberField;
            }
            set {
                this.serialNumberField = value;
            }
        }
        
        public string Certifications {
            get {
                return this.certificationsField;
            }
            set {
                this.certificationsField = value;
            }
        }
        
        public InstrumentPropertiesType Properties {
            get {
                return this.propertiesField;
            }
            set {
                this.propertiesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PropertiesSpecified {
            get {
                return this.propertiesFieldSpecified;
            }
            set {
                this.propertiesFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime LastCheckDate {
            get {
                return this.lastCheckDateField;
            }
            set {
                this.lastCheckDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastCheckDateSpecified {
            get {
                return this.lastCheckDateFieldSpecified;
            }
            set {
                this.lastCheckDateFieldSpecified = value;
            }
        }
        
        public string TestCenter {
            get {
                return this.testCenterField;
            }
            set {
                this.testCenterField = value;
            }
        }
        
        public string InstrumentId {
            get {
                return this.instrumentIdField;
            }
            set {
                this.instrumentIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MaxNumCustomers {
            get {
                return this.maxNumCustomersField;
            }
            set {
                this.maxNumCustomersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MaxNumFireplaces {
            get {
                return this.maxNumFireplacesField;
            }
            set {
                this.maxNumFireplacesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MaxNumTesters {
            get {
                return this.maxNumTestersField;
            }
            set {
                this.maxNumTestersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string MaxNumMeasurements {
            get {
                return this.maxNumMeasurementsField;
            }
            set {
                this.maxNumMeasurementsField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string CustomerIdLength {
            get {
                return this.customerIdLengthField;
            }
            set {
                this.customerIdLengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string FireplaceIdLength {
            get {
                return this.fireplaceIdLengthField;
            }
            set {
                this.fireplaceIdLengthField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string NumCustomers {
            get {
                return this.numCustomersField;
            }
            set {
                this.numCustomersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string NumFireplaces {
            get {
                return this.numFireplacesField;
            }
            set {
                this.numFireplacesField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string NumTesters {
            get {
                return this.numTestersField;
            }
            set {
                this.numTestersField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string NumMeasurements {
            get {
                return this.numMeasurementsField;
            }
            set {
                this.numMeasurementsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date")]
        public System.DateTime LastMeasurementDate {
            get {
                return this.lastMeasurementDateField;
            }
            set {
                this.lastMeasurementDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastMeasurementDateSpecified {
            get {
                return this.lastMeasurementDateFieldSpecified;
            }
            set {
                this.lastMeasurementDateFieldSpecified = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="nonNegativeInteger")]
        public string SelectedTester {
            get {
                return this.selectedTesterField;
            }
            set {
                this.selectedTesterField = value;
            }
        }
        
        public bool TimeValid {
            get {
                return this.timeValidField;
            }
            set {
                this.timeValidField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeValidSpecified {
            get {
                return this.timeValidFieldSpecified;
            }
            set {
                this.timeValidFieldSpecified = value;
            }
        }

    }


    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class VisualInspectionType {
        
        private object[] itemsField;
        
        private ItemsChoiceType5[] itemsElementNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("AirSupply", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("BurnerGas", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("Condition", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("Connector", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("Date", typeof(System.DateTime), DataType="date")]
        [System.Xml.Serialization.XmlElementAttribute("DistanceDoor", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("DistanceRoof", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("Distances", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("Duct", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("ExhaustBurner", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("ExhaustNozzle", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("ExhaustOther", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("ExhaustProtection", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("ExhaustSilencer", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("Flame", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("Flap", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("HeatStorage", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("Remarks", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("Silencer", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("Stability", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("SuitableFuel", typeof(ResultType))]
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
        
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType5[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:CYMEMEX-schema")]
    public partial class HeatingCheckType {
        
        private object[] itemsField;
        
        private ItemsChoiceType4[] itemsElementNameField;
        
        [System.Xml.Serialization.XmlElementAttribute("AirHeatPumpPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("AmbientPressure", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Areas", typeof(string), DataType="nonNegativeInteger")]
        [System.Xml.Serialization.XmlElementAttribute("BaseLoadPercentage", typeof(string), DataType="nonNegativeInteger")]
        [System.Xml.Serialization.XmlElementAttribute("BoilerDim", typeof(DimensioningType))]
        [System.Xml.Serialization.XmlElementAttribute("BoilerDimPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("BoilerLabelPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("BoilerThermPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("BoilerThermSet", typeof(DimensioningType))]
        [System.Xml.Serialization.XmlElementAttribute("BoilerThermType", typeof(BoilerThermTypeType))]
        [System.Xml.Serialization.XmlElementAttribute("BuildingArea", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("BuildingFlats", typeof(string), DataType="positiveInteger")]
        [System.Xml.Serialization.XmlElementAttribute("BuildingProtection", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("BuildingType", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("BuildingYear", typeof(string), DataType="positiveInteger")]
        [System.Xml.Serialization.XmlElementAttribute("CondHeat", typeof(bool))]
        [System.Xml.Serialization.XmlElementAttribute("CondHeatPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("CondHeatTemp", typeof(SystemTempType))]
        [System.Xml.Serialization.XmlElementAttribute("CoverArea", typeof(BoilerSurfaceType))]
        [System.Xml.Serialization.XmlElementAttribute("Date", typeof(System.DateTime), DataType="date")]
        [System.Xml.Serialization.XmlElementAttribute("Delta_T_Avg", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("DistrictHeatPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("ExhaustCrossArea", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FloorPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FloorType", typeof(FloorTypeType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueLoss", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("FlueLossPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Flue_O2", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Flue_T_Air", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Flue_T_Flue", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("GasSpeed", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("HeatPumpPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("HotWaterPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("HotWaterProduction", typeof(HotWaterProductionType))]
        [System.Xml.Serialization.XmlElementAttribute("HydBal", typeof(HydBalType))]
        [System.Xml.Serialization.XmlElementAttribute("HydBalPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("InstrumentId", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("LeftSideArea", typeof(BoilerSurfaceType))]
        [System.Xml.Serialization.XmlElementAttribute("LowerBackArea", typeof(BoilerSurfaceType))]
        [System.Xml.Serialization.XmlElementAttribute("LowerFrontArea", typeof(BoilerSurfaceType))]
        [System.Xml.Serialization.XmlElementAttribute("ModulatingBoiler", typeof(ModulatingBoilerType))]
        [System.Xml.Serialization.XmlElementAttribute("PilotFlame", typeof(bool))]
        [System.Xml.Serialization.XmlElementAttribute("PumpDim", typeof(PumpDimType))]
        [System.Xml.Serialization.XmlElementAttribute("PumpDimPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("RadThermInst", typeof(ResultType))]
        [System.Xml.Serialization.XmlElementAttribute("RadThermPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("RadThermType", typeof(RadThermTypeType))]
        [System.Xml.Serialization.XmlElementAttribute("RecommendationsDistribution", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("RecommendationsGeneration", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("RecommendationsHotWater", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("RecommendationsRenewable", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("RecommendationsTransfer", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("RegulatedHeatPump", typeof(bool))]
        [System.Xml.Serialization.XmlElementAttribute("Remarks", typeof(string))]
        [System.Xml.Serialization.XmlElementAttribute("RenewableEnergy", typeof(bool))]
        [System.Xml.Serialization.XmlElementAttribute("RenewableEnergyPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("RightSideArea", typeof(BoilerSurfaceType))]
        [System.Xml.Serialization.XmlElementAttribute("SmallStorageHeater", typeof(bool))]
        [System.Xml.Serialization.XmlElementAttribute("SolidFuelBoiler", typeof(SolidFuelBoilerType))]
        [System.Xml.Serialization.XmlElementAttribute("SolidFuelPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SurfaceLoss", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SurfaceLossPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("SystemTemp", typeof(SystemTempType))]
        [System.Xml.Serialization.XmlElementAttribute("SystemTempPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Air", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Flue", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Out", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("T_Room", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("Time", typeof(System.DateTime), DataType="time")]
        [System.Xml.Serialization.XmlElementAttribute("TotalArea", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("TotalHeatFlow", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("TransferStation", typeof(TransferStationType))]
        [System.Xml.Serialization.XmlElementAttribute("TubeIns", typeof(TubeInsType))]
        [System.Xml.Serialization.XmlElementAttribute("TubeInsHotWater", typeof(TubeInsType))]
        [System.Xml.Serialization.XmlElementAttribute("TubeInsPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("UpperBackArea", typeof(BoilerSurfaceType))]
        [System.Xml.Serialization.XmlElementAttribute("UpperFrontArea", typeof(BoilerSurfaceType))]
        [System.Xml.Serialization.XmlElementAttribute("VentilationLoss", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("VentilationLossPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlElementAttribute("WaterHeatPumpPoints", typeof(MeasValueType))]
        [System.Xml.Serialization.XmlChoiceIdentifierAttribute("ItemsElementName")]
        public object[] Items {
            get {
                return this.itemsField;
            }
            set {
                this.itemsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ItemsElementName")]
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public ItemsChoiceType4[] ItemsElementName {
            get {
                return this.itemsElementNameField;
            }
            set {
                this.itemsElementNameField = value;
            }
        }
    }

}
