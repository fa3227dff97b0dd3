using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum BoilerThermTypeType
{
    THERM_NONE,

    THERM_ROOM,

    THERM_ROOM_TIME,

    THERM_OUT,

    THERM_OUT_TIME,
}
