using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// Adds a y_value string attribute beside value; both stay null when their attribute is absent.
    /// </summary>
    public class zone
    {
        [XmlAttribute]
        public zoneName name;

        [XmlAttribute]
        public string value;

        [XmlAttribute]
        public string y_value;

        public zoneMapping mapping = new zoneMapping();
    }
}
