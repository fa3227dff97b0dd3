using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum SolidFuelBoilerType
{
    BOILER_BEFORE_1978,

    BOILER_1978_1994,

    BOILER_1995_2004,

    BOILER_SINCE_2005,
}
