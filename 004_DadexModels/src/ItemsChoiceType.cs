using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema", IncludeInSchema = false)]
public enum ItemsChoiceType
{
    CO2,

    CO_Dil,

    CO_Dil_Exh,

    CO_Dil_Ring,

    CO_Norm,

    CO_Norm_Exh,

    CO_Norm_Mgkwh,

    Date,

    Efficiency,

    InstrumentId,

    Lambda,

    NO2_Dil,

    NO2_Norm,

    NO_Dil,

    NO_Norm,

    NOx_Dil,

    NOx_Norm,

    O2,

    O2Ref,

    O2_Diff_Ring,

    O2_Exh,

    O2_Ring,

    OilDeriv,

    P_Draft,

    P_Ring,

    Ph_Cond,

    Q_Flue,

    SO2_Dil,

    SO2_Norm,

    SootAvg,

    Soot_1,

    Soot_2,

    Soot_3,

    T_Air,

    T_Boiler,

    T_Dew,

    T_Flue,

    T_Ring,

    Time,

    CO2_44B,

    CO_Dil_44B,

    CO_Norm_44B,

    Duration_44B,

    Efficiency_44B,

    Lambda_44B,

    NO2_Dil_44B,

    NO2_Norm_44B,

    NO_Dil_44B,

    NO_Norm_44B,

    NOx_Dil_44B,

    NOx_Norm_44B,

    O2Ref_44B,

    O2_44B,

    Q_Flue_44B,

    SO2_Dil_44B,

    SO2_Norm_44B,

    T_Air_44B,

    T_Dew_44B,

    T_Flue_44B,

    BoilerWaterTemperature,

    CO,

    CO1,

    CO21,

    CO22,

    COAirFree0,

    CONoEqValue,

    COSValue,

    COSmvf,

    ChimneyLossGross,

    ChimneyLossGross1,

    ChimneyLossNet,

    ChimneyLossNet1,

    Derivate,

    Draft,

    Draft1,

    Draft2,

    EfficiencyGross,

    EfficiencyGross1,

    EfficiencyNet,

    EfficiencyNet1,

    ExcessAirRatio,

    ExcessAirRatio1,

    FlueGasLossGross,

    FlueGasLossGross1,

    FlueGasLossNet,

    FlueGasLossNet1,

    FlueTemperatureGross,

    FlueTemperatureGross1,

    FlueTemperatureGross2,

    FlueTemperatureNet,

    FlueTemperatureNet1,

    FlueTemperatureNet2,

    InstrumentID,

    NO,

    O21,

    O2Diff,

    O2Ref1,

    Pressure,

    ROAfterDraft,

    ROAfterDraft1,

    ROAfterDraft2,

    SO2,

    SO21,

    Soot,

    Soot1,

    SootNo1,

    SootNo2,

    SootNo3,
}
