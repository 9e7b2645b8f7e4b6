using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// A key step with order, name and activatorKeyAction attributes, all stored as given.
    /// </summary>
    public class activatorKey
    {
        [XmlAttribute]
        public string order;

        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public activatorKeyAction action;
    }
}
