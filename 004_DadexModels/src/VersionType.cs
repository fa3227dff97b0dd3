using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum VersionType
{
    [System.Xml.Serialization.XmlEnumAttribute("0.50")]
    Item050,

    [System.Xml.Serialization.XmlEnumAttribute("0.99")]
    Item099,

    [System.Xml.Serialization.XmlEnumAttribute("1.00")]
    Item100,

    [System.Xml.Serialization.XmlEnumAttribute("2.00")]
    Item200,

    [System.Xml.Serialization.XmlEnumAttribute("3.00")]
    Item300,

    [System.Xml.Serialization.XmlEnumAttribute("4")]
    Item4,
}
