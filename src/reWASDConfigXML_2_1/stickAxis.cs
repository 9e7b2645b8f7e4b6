/*
 * Maps one stick axis, named x or y, through a mapping.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class stickAxis
    {
        [XmlAttribute]
        public axisName name;

        public mapping mapping = new mapping();
    }
}
