/*
 * One zone: name, value and y_value attributes, with the mapping that applies in it, which starts
 * empty.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class zone
    {
        [XmlAttribute]
        public zoneName name;

        [XmlAttribute]
        public string value;

        [XmlAttribute]
        public string y_value;

        public zoneAndDirectionMapping mapping = new zoneAndDirectionMapping();
    }
}
