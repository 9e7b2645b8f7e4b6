using System.Xml.Serialization;

namespace reWASDConfigXML_1_1
{
    /// <summary>
    /// A zone mapping with a description attribute and repeated key elements, but no hardware
    /// child.
    /// </summary>
    public class zoneMapping
    {
        [XmlAttribute]
        public string description;

        [XmlElement]
        public List<zoneMappingKey> key = new List<zoneMappingKey>();
    }
}
