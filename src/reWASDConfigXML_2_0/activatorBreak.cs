using System.Xml.Serialization;

namespace reWASDConfigXML_2_0
{
    /// <summary>
    /// A break element that holds only an order attribute as a string.
    /// </summary>
    public class activatorBreak
    {
        [XmlAttribute]
        public string order;
    }
}
