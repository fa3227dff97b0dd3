using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum SystemTempType
{
    SYSTEM_90_70,

    SYSTEM_90_70_INS,

    SYSTEM_70_55,

    SYSTEM_70_55_INS,

    SYSTEM_55_45,
}
