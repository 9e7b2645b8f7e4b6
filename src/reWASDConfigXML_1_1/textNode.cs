using System.Xml.Serialization;

namespace reWASDConfigXML_1_1
{
    /// <summary>
    /// [XmlText] puts Value in the element's own text, not in a child element.
    /// </summary>
    public class textNode
    {
        [XmlText]
        public string Value;
    }
}
