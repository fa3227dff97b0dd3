using System.CodeDom.Compiler;

[System.Serializable]
[System.Flags]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum RequiredMeasurementsType
{
    REQ_MEAS_BIMSCHV = 1,

    REQ_MEAS_EXHAUST = 2,

    REQ_MEAS_DUST = 4,

    REQ_MEAS_RING = 8,

    REQ_MEAS_FOURPA = 16,

    REQ_MEAS_44BIMSCHV = 32,
}
