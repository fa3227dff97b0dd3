using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema", IncludeInSchema = false)]
public enum ItemsChoiceType1
{
    CO_Dil,

    CO_Norm,

    Date,

    Duration,

    DustMass,

    Dust_Dil,

    Dust_Norm,

    InstrumentId,

    Load,

    Moisture,

    MoistureValues,

    O2,

    O2Ref,

    P_Draft,

    Q_Flue,

    Sleeve,

    SuctionVolume,

    T_Air,

    T_Boiler,

    T_Flue,

    Time,
}
