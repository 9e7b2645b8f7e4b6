using System.Xml.Serialization;

namespace reWASDConfigXML_1_1
{
    /// <summary>
    /// Holds repeated axis and direction elements directly, with no element wrapping either list.
    /// </summary>
    public class stickAnalog
    {
        [XmlElement]
        public List<stickAxis> axis = new List<stickAxis>();

        [XmlElement]
        public List<direction> direction = new List<direction>();
    }
}
