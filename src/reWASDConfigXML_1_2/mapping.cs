using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// A description attribute, repeated key elements and a hardware child that starts non-null.
    /// </summary>
    public class mapping
    {
        [XmlAttribute]
        public string description;

        /// <summary>
        /// An absent disable_copying attribute reads as false.
        /// </summary>
        [XmlAttribute]
        public bool disable_copying;

        [XmlElement]
        public List<mappingKey> key = new List<mappingKey>();

        public hardware hardware = new hardware();
    }
}
