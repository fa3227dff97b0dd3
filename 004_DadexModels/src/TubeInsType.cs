using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum TubeInsType
{
    TUBE_NONE,

    TUBE_MODEST,

    TUBE_ENEV,

    TUBE_CIRC_NONE,

    TUBE_CIRC_MODEST,

    TUBE_CIRC_ENEV,
}
