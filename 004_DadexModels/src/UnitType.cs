using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum UnitType
{
    UNIT_NONE,

    UNIT_PERCENT,

    UNIT_VOL_PERCENT,

    UNIT_DEG_C,

    UNIT_PPM,

    UNIT_MG,

    UNIT_G,

    UNIT_MG_M3,

    UNIT_G_M3,

    UNIT_MG_KWH,

    UNIT_PA,

    UNIT_HPA,

    UNIT_MBAR,

    UNIT_M2,

    UNIT_CM2,

    UNIT_POINTS,

    UNIT_MPS,

    UNIT_S_LITER,

    UNIT_KW,

    UNIT_METER,

    UNIT_W_M2_K,

    Universal,

    Unita,

    PressioneAssoluta,

    MilliAmpere,

    OraMinutiSecondi,

    Secondi,

    Millisecondi,

    PuntoVirgola,

    VirgolaPunto,

    Valore,

    GradiPlato,

    GG_MM_AA,

    Minuti,

    Libero,

    MillimetriColonnaAcqua,

    Universale,

    TemperaturaDifferenziale,

    Adimensioni,

    NM3,

    TempoRelativo,

    C,

    nounit,
}
