using System.Xml.Serialization;

namespace reWASDConfigXML_1_1
{
    /// <summary>
    /// A description attribute, repeated key elements and a hardware child that starts non-null.
    /// </summary>
    public class mapping
    {
        [XmlAttribute]
        public string description;

        [XmlElement]
        public List<mappingKey> key = new List<mappingKey>();

        public hardware hardware = new hardware();
    }
}
