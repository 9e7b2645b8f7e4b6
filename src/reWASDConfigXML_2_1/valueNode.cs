/*
 * An element whose only content is a value attribute string.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class valueNode
    {
        [XmlAttribute]
        public string value;
    }
}
