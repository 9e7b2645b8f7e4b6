using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// A trigger key element whose name attribute stays an unparsed string.
    /// </summary>
    public class triggerAnalogMappingKey
    {
        [XmlAttribute]
        public string name;
    }
}
