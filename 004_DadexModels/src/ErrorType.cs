using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum ErrorType
{
    ERR_NONE,

    ERR_OVERFLOW,

    ERR_NOT_VALID,

    [System.Xml.Serialization.XmlEnumAttribute("2")]
    Item2,
}
