using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema", IncludeInSchema = false)]
public enum ItemsChoiceType3
{
    Area,

    HeatFlow,

    HeatTransferRate,

    Length,

    TempAvg,

    Temp_1,

    Temp_2,

    Temp_3,

    Width,
}
