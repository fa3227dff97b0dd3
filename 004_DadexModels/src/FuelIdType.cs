using System.CodeDom.Compiler;

[System.Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum FuelIdType
{
    FUEL_LIGHT_OIL,

    FUEL_NAT_GAS,

    FUEL_CITY_GAS,

    FUEL_COKE_GAS,

    FUEL_PROPANE,

    FUEL_BUTANE,

    FUEL_HEAVY_OIL,

    FUEL_BROWN_COAL,

    FUEL_HARD_COAL,

    FUEL_PELLETS,

    FUEL_RAPE_OIL,

    FUEL_LEAN_COAL,

    FUEL_WOOD,

    FUEL_BRIQUETTES,

    FUEL_WOOD_CHIPS,

    FUEL_WOOD_SHAVINGS,

    FUEL_GRAIN,

    FUEL_BIO_GAS,

    FUEL_OTHER,

    FUEL_DIESEL = 100,

    FUEL_COAL,

    FUEL_KEROSINE,

    FUEL_PETROL,

    FUEL_LPG,
}
