/*
 * A trigger analog mapping: a description plus key entries repeated directly, each naming one key.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class triggerAnalogMapping
    {
        [XmlAttribute]
        public string description;

        [XmlElement]
        public List<triggerAnalogMappingKey> key = new List<triggerAnalogMappingKey>();
    }
}
