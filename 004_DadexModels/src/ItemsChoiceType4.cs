using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema", IncludeInSchema = false)]
public enum ItemsChoiceType4
{
    AirHeatPumpPoints,

    AmbientPressure,

    Areas,

    BaseLoadPercentage,

    BoilerDim,

    BoilerDimPoints,

    BoilerLabelPoints,

    BoilerThermPoints,

    BoilerThermSet,

    BoilerThermType,

    BuildingArea,

    BuildingFlats,

    BuildingProtection,

    BuildingType,

    BuildingYear,

    CondHeat,

    CondHeatPoints,

    CondHeatTemp,

    CoverArea,

    Date,

    Delta_T_Avg,

    DistrictHeatPoints,

    ExhaustCrossArea,

    FloorPoints,

    FloorType,

    FlueLoss,

    FlueLossPoints,

    Flue_O2,

    Flue_T_Air,

    Flue_T_Flue,

    GasSpeed,

    HeatPumpPoints,

    HotWaterPoints,

    HotWaterProduction,

    HydBal,

    HydBalPoints,

    InstrumentId,

    LeftSideArea,

    LowerBackArea,

    LowerFrontArea,

    ModulatingBoiler,

    PilotFlame,

    PumpDim,

    PumpDimPoints,

    RadThermInst,

    RadThermPoints,

    RadThermType,

    RecommendationsDistribution,

    RecommendationsGeneration,

    RecommendationsHotWater,

    RecommendationsRenewable,

    RecommendationsTransfer,

    RegulatedHeatPump,

    Remarks,

    RenewableEnergy,

    RenewableEnergyPoints,

    RightSideArea,

    SmallStorageHeater,

    SolidFuelBoiler,

    SolidFuelPoints,

    SurfaceLoss,

    SurfaceLossPoints,

    SystemTemp,

    SystemTempPoints,

    T_Air,

    T_Flue,

    T_Out,

    T_Room,

    Time,

    TotalArea,

    TotalHeatFlow,

    TransferStation,

    TubeIns,

    TubeInsHotWater,

    TubeInsPoints,

    UpperBackArea,

    UpperFrontArea,

    VentilationLoss,

    VentilationLossPoints,

    WaterHeatPumpPoints,
}
