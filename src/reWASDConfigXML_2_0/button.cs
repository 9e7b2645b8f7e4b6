using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// A button with an id attribute and a mapping child that is created up front.
    /// </summary>
    public class button
    {
        [XmlAttribute]
        public string id;

        public mapping mapping = new mapping();
    }
}
