using SELROVIA.DADEx.Interface;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Xml2CSharp
{
    /// <summary>
    /// The fuels (numbers below 100) or media (from 100) a device offers, read from the XML
    /// resources.
    /// </summary>
    [XmlRoot("Fuels")]
    public class Fuels
    {
        [XmlElement("Fuel")]
        public List<Fuel> Fuel { get; set; }
    }

    public class Fuel : ISelection
    {
        [XmlElement("Name")]
        public string Name { get; set; }

        [XmlElement("ValueID")]
        public int ValueID { get; set; }

        /// <summary>
        /// Largest CO2 content of the fuel's flue gas, in tenths of a percent.
        /// </summary>
        [XmlElement("CO2max")]
        public string CO2max { get; set; }

        [XmlElement("CymemexLabel")]
        public string CymemexLabel { get; set; }

        /// <summary>
        /// Oil fuels are marked by their Cymemex label.
        /// </summary>
        public bool IsOil() => CymemexLabel?.ToLowerInvariant().Contains("oil") ?? false;

        [XmlIgnore]
        public string Unit => string.Empty;

        [XmlIgnore]
        public bool IsAddItem => false;
    }
}
