using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum HotWaterProductionType
{
    WATER_COMBI_BEFORE_1978,

    WATER_COMBI_1978_1986,

    WATER_COMBI_GOOD,

    WATER_SEP_CENTRAL_ELECTRIC,

    WATER_SEP_CENTRAL_GAS,

    WATER_SEP_GAS_FLOW,

    WATER_SEP_ELECTRIC_STORAGE,

    WATER_SEP_ELECTRIC_FLOW_HYDRAULIC,

    WATER_SEP_ELECTRIC_FLOW_ELECTRONIC,
}
