using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// A common block with an added button_id string attribute.
    /// </summary>
    public class shift : common
    {
        [XmlAttribute]
        public string button_id;
    }
}
