using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum TransmissionStateType
{
    STATE_OK,

    STATE_PENDING,

    STATE_ERROR,

    COMPLETE,
}
