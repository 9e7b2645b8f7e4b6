using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// A zone key element that holds its name attribute as a string.
    /// </summary>
    public class zoneMappingKey
    {
        [XmlAttribute]
        public string name;
    }
}
