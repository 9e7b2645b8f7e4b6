using System.Xml.Serialization;

namespace reWASDConfigXML_1_1
{
    /// <summary>
    /// One zone by zoneName attribute, with a string value attribute and a zoneMapping child.
    /// </summary>
    public class zone
    {
        [XmlAttribute]
        public zoneName name;

        [XmlAttribute]
        public string value;

        public zoneMapping mapping = new zoneMapping();
    }
}
