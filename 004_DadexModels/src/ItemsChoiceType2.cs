using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema", IncludeInSchema = false)]
public enum ItemsChoiceType2
{
    Date,

    Duration,

    InstrumentId,

    Limit,

    Result,

    Time,

    Values,

    InstrumentID,

    O2,

    Pressure,
}
