/*
 * Holds only the id attribute of a mapping's hardware element.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class hardware
    {
        [XmlAttribute]
        public string id;
    }
}
