using System.Xml.Serialization;

namespace reWASDConfigXML_1_2
{
    /// <summary>
    /// A button with an id and a mapping; rumble has no initializer, so it stays null and is left
    /// out when absent.
    /// </summary>
    public class button
    {
        [XmlAttribute]
        public string id;

        public mapping mapping = new mapping();

        public rumble rumble;
    }
}
