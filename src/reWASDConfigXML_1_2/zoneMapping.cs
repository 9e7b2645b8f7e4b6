using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// Adds a disable_copying bool attribute, which reads as false when absent, to the description
    /// and the repeated keys.
    /// </summary>
    public class zoneMapping
    {
        [XmlAttribute]
        public string description;

        [XmlAttribute]
        public bool disable_copying;

        [XmlElement]
        public List<zoneMappingKey> key = new List<zoneMappingKey>();
    }
}
