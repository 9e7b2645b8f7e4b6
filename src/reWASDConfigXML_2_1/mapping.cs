/*
 * A mapping's description, copy flag and hardware. Activators start null and are left out until
 * set.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class mapping
    {
        [XmlAttribute]
        public string description;

        [XmlAttribute]
        public bool disable_copying;

        public hardware hardware = new hardware();

        public activators activators;
    }
}
