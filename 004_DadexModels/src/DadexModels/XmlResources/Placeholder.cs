/*
 * XML-serializable shapes for a list of placeholder entries, each with a function, a placeholder
 * and a remark, mapped from German element names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace DadexModels.XmlResources
{
    [XmlRoot(ElementName = "Placeholder")]

    public class Placeholders
    {
        /// <summary>
        /// Each repeated PlaceholderItem element directly under the root becomes one list entry,
        /// with no wrapping element.
        /// </summary>
        [XmlElement(ElementName = "PlaceholderItem")]
        public List<PlaceholderItem> Auswahl { get; set; }
    }

    [XmlRoot(ElementName = "PlaceholderItem")]

    public class PlaceholderItem
    {
        [XmlElement("Funktion")]
        public string Function { get; set; }
        [XmlElement("Platzhalter")]
        public string Placeholder { get; set; }
        [XmlElement("Bemerkung")]
        public string Comment { get; set; }
    }
}
