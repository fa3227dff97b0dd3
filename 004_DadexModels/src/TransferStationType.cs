using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum TransferStationType
{
    STATION_INS_NONE,

    STATION_INS_MODEST,

    STATION_INS_GOOD,
}
