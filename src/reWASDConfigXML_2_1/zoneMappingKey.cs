/*
 * One key name of a zone mapping, held as an attribute.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class zoneMappingKey
    {
        [XmlAttribute]
        public string name;
    }
}
