using System.CodeDom.Compiler;

[System.Serializable]
[System.Flags]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "urn:CYMEMEX-schema")]
public enum InstrumentPropertiesType
{
    PROP_CUST_NUMBER = 1,

    PROP_CUST_NAME = 2,

    PROP_INST_NUMBER = 4,

    PROP_INST_TYPE = 8,

    PROP_FIREPLACE_ID = 16,

    PROP_TESTER = 32,

    PROP_EDITABLE = 64,

    PROP_ERASE = 128,

    PROP_SINGLE = 256,

    PROP_CUST_DB = 512,

    PROP_INSTRUMENT_ID = 1024,
}
