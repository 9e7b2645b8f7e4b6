/*
 * Release activator: the base activator's data plus a mode attribute typed as activatorBaseModes.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class activatorRelease : activator
    {
        [XmlAttribute]
        public activatorBaseModes mode;
    }
}
