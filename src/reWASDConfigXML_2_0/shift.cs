using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Adds a toggle bool attribute, which reads as false when absent, beside button_id.
    /// </summary>
    public class shift : common
    {
        [XmlAttribute]
        public string button_id;

        [XmlAttribute]
        public bool toggle;
    }
}
