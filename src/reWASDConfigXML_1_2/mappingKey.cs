using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// One key element whose name attribute stays an unparsed string.
    /// </summary>
    public class mappingKey
    {
        [XmlAttribute]
        public string name;
    }
}
