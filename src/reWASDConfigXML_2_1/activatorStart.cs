/*
 * Start activator: the base activator's data plus a mode typed as activatorBaseModes.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class activatorStart : activator
    {
        [XmlAttribute]
        public activatorBaseModes mode;
    }
}
