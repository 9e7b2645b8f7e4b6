using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// A rumble block that also carries an order string attribute.
    /// </summary>
    public class activatorRumble : rumble
    {
        [XmlAttribute]
        public string order;
    }
}
