using System.Collections.Generic;
using System.Xml.Serialization;

namespace Xml2CSharp
{
    /// <summary>
    /// Which measure program of the device does a Cymemex measure type, read from the XML
    /// resources.
    /// </summary>
    [XmlRoot("CymemexToSELROVIAControlData")]
    public class CymemexToSELROVIAControlData
    {
        [XmlElement("CymemexToSELROVIAControl")]
        public List<CymemexToSELROVIAControl> CymemexToSELROVIAControl { get; set; }
    }

    public class CymemexToSELROVIAControl
    {
        [XmlElement("CymemexName")]
        public string CymemexName { get; set; }

        [XmlElement("SELROVIANumber")]
        public int SELROVIANumber { get; set; }
    }
}
