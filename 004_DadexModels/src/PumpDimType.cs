using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum PumpDimType
{
    PUMP_OVERDIM,

    PUMP_OK,

    PUMP_REG_HIGH,

    PUMP_REG_OK,

    PUMP_EFF_HIGH,

    PUMP_EFF_OK,
}
