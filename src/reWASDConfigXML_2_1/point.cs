/*
 * One curve point: id, travel and value, all kept as unparsed attribute strings.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class point
    {
        [XmlAttribute]
        public string id;

        [XmlAttribute]
        public string travel;

        [XmlAttribute]
        public string value;
    }
}
