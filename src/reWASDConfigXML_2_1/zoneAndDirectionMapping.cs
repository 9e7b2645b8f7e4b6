/*
 * Mapping for a zone or a direction: description, copy flag and activators, which are left out
 * while null.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class zoneAndDirectionMapping
    {
        [XmlAttribute]
        public string description;

        [XmlAttribute]
        public bool disable_copying;

        public activators activators;
    }
}
