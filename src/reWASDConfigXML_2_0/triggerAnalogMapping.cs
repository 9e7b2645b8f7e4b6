using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Like mapping but without a hardware child: only a description attribute and repeated key
    /// elements.
    /// </summary>
    public class triggerAnalogMapping
    {
        [XmlAttribute]
        public string description;

        [XmlElement]
        public List<triggerAnalogMappingKey> key = new List<triggerAnalogMappingKey>();
    }
}
