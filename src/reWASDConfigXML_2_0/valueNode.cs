using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// An element whose only content is a value attribute held as a string.
    /// </summary>
    public class valueNode
    {
        [XmlAttribute]
        public string value;
    }
}
