using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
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
