/*
 * A rumble step: the inherited duration and amplitudes, plus an order attribute.
 */
using System.Xml.Serialization;

namespace reWASDConfigXML_2_1
{
    public class activatorRumble : rumble
    {
        [XmlAttribute]
        public string order;
    }
}
