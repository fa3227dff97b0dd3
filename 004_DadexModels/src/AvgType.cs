using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum AvgType
{
    AVG_NONE,

    AVG_30,

    AVG_180,

    AVG_900,

    AVG_1800,

    AVG_3M,
}
