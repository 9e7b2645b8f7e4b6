/*
 * One stick direction: its name attribute and the mapping used for it.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class direction
    {
        [XmlAttribute]
        public directionName name;

        public zoneAndDirectionMapping mapping = new zoneAndDirectionMapping();
    }
}
