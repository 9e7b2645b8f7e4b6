/*
 * Single-press activator: the base activator's data plus a free-text mode attribute.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class activatorSingle : activator
    {
        [XmlAttribute]
        public string mode;
    }
}
