using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Adds an activators child which, unlike hardware, starts null, so a mapping without that
    /// element keeps the field null.
    /// </summary>
    public class mapping
    {
        [XmlAttribute]
        public string description;

        [XmlAttribute]
        public bool disable_copying;

        [XmlElement]
        public List<mappingKey> key = new List<mappingKey>();

        public hardware hardware = new hardware();

        public activators activators;
    }
}
