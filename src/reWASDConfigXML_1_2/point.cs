using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// One curve point whose id, travel and value attributes stay unparsed strings.
    /// </summary>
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
