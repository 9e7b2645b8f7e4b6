using System.Xml.Serialization;

namespace reWASDConfigXML_1_1
{
    /// <summary>
    /// Pairs a directionName attribute with its own mapping child element.
    /// </summary>
    public class direction
    {
        [XmlAttribute]
        public directionName name;

        public mapping mapping = new mapping();
    }
}
