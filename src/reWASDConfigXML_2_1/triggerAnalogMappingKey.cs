/*
 * One key of a trigger analog mapping, held in its name attribute.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class triggerAnalogMappingKey
    {
        [XmlAttribute]
        public string name;
    }
}
