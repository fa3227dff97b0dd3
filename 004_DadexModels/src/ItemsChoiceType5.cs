using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema", IncludeInSchema = false)]
public enum ItemsChoiceType5
{
    AirSupply,

    BurnerGas,

    Condition,

    Connector,

    Date,

    DistanceDoor,

    DistanceRoof,

    Distances,

    Duct,

    ExhaustBurner,

    ExhaustNozzle,

    ExhaustOther,

    ExhaustProtection,

    ExhaustSilencer,

    Flame,

    Flap,

    HeatStorage,

    Remarks,

    Silencer,

    Stability,

    SuitableFuel,

    Time,
}
