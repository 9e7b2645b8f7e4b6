/*
 * A timed pause step, with its order and value kept as attribute strings.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class activatorPause
    {
        [XmlAttribute]
        public string order;

        [XmlAttribute]
        public string value;
    }
}
