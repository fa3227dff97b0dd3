using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum AggregateType
{
    AGGR_LIQUID,

    AGGR_GAS,

    AGGR_SOLID_BIO,

    AGGR_SOLID_FOSSILE,
}
