using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// Holds only an id attribute, kept as a raw string.
    /// </summary>
    public class hardware
    {
        [XmlAttribute]
        public string id;
    }
}
