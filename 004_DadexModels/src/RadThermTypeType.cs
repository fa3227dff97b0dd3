using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum RadThermTypeType
{
    RAD_HAND,

    RAD_NO_CENCER,

    RAD_OLD,

    RAD_NEW,

    RAD_TIME,
}
